namespace ElleVo.Maps3D.Lib3D.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Linq;
	using System.Windows.Media;
	using System.Windows.Media.Media3D;
	using ElleVo.Maps3D.Lib3D.Core;
	using ElleVo.Maps3D.Models;
	using HelixToolkit.Wpf;

	/// <summary>
	/// Model that manages a set of tubes
	/// </summary>
	public class TubeControlEx : LodControlBase
	{
		/// <summary>
		/// internal model
		/// </summary>
		private readonly Model3DGroup theModel;

		/// <summary>
		/// The model origin.
		/// </summary>
		private Point3D modelOrigin;

		/// <summary>
		/// The tubes.
		/// </summary>
		private readonly Dictionary<int, TubeImpl> tubes = new Dictionary<int, TubeImpl>();

		/// <summary>
		/// The arrows.
		/// </summary>
		private readonly Dictionary<int, TruncatedConeVisual3D> arrows = new Dictionary<int, TruncatedConeVisual3D>();

		/// <summary>
		/// The label
		/// </summary>
		private TaggedTextBillboardVisual3D label;

		/// <summary>
		/// Initializes a new instance of the <see cref="TubeControlEx"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="name">
		/// name of this model. used to automatically generate a resource key
		/// </param>
		public TubeControlEx(Guid id, string name, Map3D map3D, Point3D origin) : base(name, map3D)
		{
			// Content must be set before UpdateModelOrigin so the forced level-of-detail pass
			// works on the live model group.
			this.Id = id;
			this.theModel = new Model3DGroup();
			this.Content = this.theModel;

			this.UpdateModelOrigin(origin);
		}

		/// <summary>
		/// Gets the model origin.
		/// </summary>
		/// <value>The model origin.</value>
		public Point3D ModelOrigin => this.modelOrigin;

		/// <summary>
		/// Updates the model origin.
		/// </summary>
		/// <param name="origin">The origin.</param>
		public void UpdateModelOrigin(Point3D origin)
		{
			this.modelOrigin = origin;
			// Subtracting the negated project center adds it: the translation is model origin plus
			// project center offset.
			this.Transform = new TranslateTransform3D(this.modelOrigin - new Point3D(-this.Map3D.ProjectCenter.OffsetX, -this.Map3D.ProjectCenter.OffsetY, -this.Map3D.ProjectCenter.OffsetZ));

			this.ForceUpdateLevelOfDetail();
		}

		/// <summary>
		/// Gets TubesCount.
		/// </summary>
		public int TubesCount => this.tubes.Count;

		/// <summary>
		/// Tubes exists
		/// </summary>
		public bool TubeExists(int id) => this.tubes.ContainsKey(id);

		/// <summary>
		/// Adds a tube.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="points">The points.</param>
		/// <param name="material">The material.</param>
		/// <param name="diameter">The diameter.</param>
		public void AddTube(int id, IList<Point3D> points, Material material, double diameter)
		{
			var tube = new TubeImpl
				{
					Diameter = diameter,
					Material = material
				};

			// Dictionary.Add throws on a duplicate id, before any path or model is attached.
			this.tubes.Add(id, tube);

			// A tube added without points has no mesh until UpdateTube supplies a path.
			if (points != null)
			{
				// Transform points into tube controls local coordinate system
				tube.UpdatePath(points, this.modelOrigin.ToVector3D());
			}

			this.theModel.Children.Add(tube.Model3D);
		}

		/// <summary>
		/// Arrow base radius for tube diameter
		/// </summary>
		private static double GetArrowBaseRadius(double tubeDiameter) => tubeDiameter / 2.0 * 1.5;

		/// <summary>
		/// Arrow length for tube diameter
		/// </summary>
		private static double GetArrowLength(double tubeDiameter) => tubeDiameter * 1.5;

		/// <summary>
		/// Get last path segment direction vector
		/// </summary>
		/// <param name="points">path points</param>
		private static Vector3D GetEndDirection(IList<Point3D> points)
		{
			// Needs at least two points; fewer throws an index exception.
			var lastPoint = points.Count - 1;
			var prevPoint = points.Count - 2;
			return points[lastPoint] - points[prevPoint];
		}

		/// <summary>
		/// Updates the tube.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="points">The points.</param>
		/// <param name="material">The material.</param>
		/// <param name="diameter">The diameter.</param>
		public void UpdateTube(int id, IList<Point3D> points, Material material = null, double? diameter = null)
		{
			// A null path leaves material and diameter unchanged as well.
			if (points == null)
			{
				return;
			}

			if (this.tubes.TryGetValue(id, out var tube))
			{
				if (material != null)
				{
					tube.Material = material;
				}

				if (diameter.HasValue)
				{
					tube.Diameter = diameter.Value;
				}

				// Transform points into tube controls local coordinate system
				tube.UpdatePath(points, this.modelOrigin.ToVector3D());
			}

			if (this.arrows.TryGetValue(id, out var arrow))
			{
				// BeginEdit and EndEdit batch the property changes so the arrow geometry is
				// rebuilt once.
				arrow.BeginEdit();

				if (diameter.HasValue)
				{
					arrow.BaseRadius = GetArrowBaseRadius(diameter.Value);
					arrow.Height = GetArrowLength(diameter.Value);
				}

				var direction = GetEndDirection(points);
				direction.Normalize();
				arrow.Normal = direction;
				// Places the arrow back along its direction by its height from the last point.
				arrow.Origin = points.Last() - (arrow.Height * direction);

				arrow.EndEdit();
			}
		}

		/// <summary>
		/// Updates the tube.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="material">The material.</param>
		public void UpdateTube(int id, Material material)
		{
			if (!this.tubes.TryGetValue(id, out var tube))
			{
				return;
			}

			tube.Material = material;
			// Forces a rebuild with the last known camera so the new material's mesh is refreshed.
			tube.UpdateLevelOfDetail(new Point3D(), null);

			if (!this.arrows.TryGetValue(id, out var arrow))
			{
				return;
			}

			arrow.BeginEdit();
			arrow.Material = material;
			arrow.EndEdit();
		}

		/// <summary>
		/// Updates the tube diameter.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="diameter">The diameter.</param>
		public void UpdateTubeDiameter(int id, double diameter)
		{
			if (!this.tubes.TryGetValue(id, out var tube))
			{
				return;
			}

			tube.Diameter = diameter;
			// The diameter feeds both mesh radius and level distances, so the mesh is rebuilt from
			// the stored camera.
			tube.UpdateLevelOfDetail(new Point3D(), null);
		}

		/// <summary>
		/// Removes a tube.
		/// </summary>
		/// <param name="id">The id.</param>
		public void RemoveTube(int id)
		{
			// Tube and arrow are removed independently; a missing id is ignored.
			if (this.tubes.TryGetValue(id, out var tube))
			{
				this.tubes.Remove(id);
				this.theModel.Children.Remove(tube.Model3D);
			}

			if (!this.arrows.TryGetValue(id, out var arrow))
			{
				return;
			}

			this.arrows.Remove(id);
			this.theModel.Children.Remove(arrow.Model);
		}

		/// <summary>
		/// Initializes the label.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="foreground">The foreground.</param>
		/// <param name="origin">The origin.</param>
		/// <param name="transform">if set to <c>true</c> [transform].</param>
		/// <param name="translate">The translate.</param>
		/// <param name="font">The font.</param>
		/// <param name="fontSize">Size of the font.</param>
		public void AddBillboard(string text, Brush foreground, Point3D origin, bool transform = true, Vector3D? translate = null, string font = "Arial", int fontSize = 12)
		{
			// Only one label per control; later calls are ignored and UpdateBillboard must be used
			// instead.
			if (this.label != null)
			{
				return;
			}

			var family = new FontFamily(font);
			// FromOpenTypeWeight accepts 1 to 999, so this is the heaviest weight WPF allows.
			var weight = FontWeight.FromOpenTypeWeight(999);
			this.label = new TaggedTextBillboardVisual3D
			{
				FontFamily = family,
				FontSize = fontSize,
				Foreground = foreground,
				FontWeight = weight,
				Text = text,
				Position = origin,
				DepthOffset = 0.010,
				Tag = this.Id
			};

			// Without a transform, Translation stays null and UpdateBillboard can change only the
			// text.
			if (transform)
			{
				var group = new Transform3DGroup();
				this.label.Translation = new TranslateTransform3D();
				if (translate.HasValue)
				{
					this.label.Translation.OffsetX = translate.Value.X;
					this.label.Translation.OffsetY = translate.Value.Y;
					this.label.Translation.OffsetZ = translate.Value.Z;
				}

				group.Children.Add(this.label.Translation);

				this.label.Transform = group;
			}

			this.AddVisualChild(this.label);
		}

		/// <summary>
		/// Updates the label.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="location">The location.</param>
		public void UpdateBillboard(string text, Point3D location)
		{
			if (this.label == null)
			{
				return;
			}

			if (!string.IsNullOrEmpty(text))
			{
				this.label.Text = text;
			}

			if (this.label.Translation == null)
			{
				return;
			}

			// Offsets are stored relative to the model origin because the control's own transform
			// already adds it.
			var local = location - this.ModelOrigin;
			this.label.Translation.OffsetX = local.X;
			this.label.Translation.OffsetY = local.Y;
			this.label.Translation.OffsetZ = local.Z;
		}

		/// <summary>
		/// Called when IsVisible changed.
		/// </summary>
		protected override void OnVisibleChangedInternal()
		{
			// Tubes clear their mesh on the next level pass when hidden.
			foreach (var tube in this.tubes.Values)
			{
				tube.IsVisible = this.IsVisible;
			}

			if (this.IsVisible)
			{
				this.ShowVisualChildren();
			}
			else
			{
				this.HideVisualChildren();
			}
		}

		/// <summary>
		/// The force update level of detail.
		/// </summary>
		protected override void ForceUpdateLevelOfDetail()
		{
			this.UpdateLevelOfDetail(new Point3D(), null);
		}

		/// <summary>
		/// Set local camera position and frustum
		/// Update levels of details
		/// </summary>
		/// <param name="cameraPositionLocal">
		/// local (relative to <see cref="TubeControlEx"/> model origin) position of camera
		/// </param>
		/// <param name="frustumLocal">
		/// local (relative to <see cref="TubeControlEx"/> model origin) frustum
		/// </param>
		public override void UpdateLevelOfDetail(Point3D cameraPositionLocal, Frustum frustumLocal)
		{
			// Exceptions from any tube are swallowed, so remaining tubes in the loop are skipped
			// for this pass.
			try
			{
				foreach (var tube in this.tubes.Values)
				{
					tube.UpdateLevelOfDetail(cameraPositionLocal, frustumLocal);
				}
			}
			catch
			{
				// Nothing to change visual object
			}
		}
	}
}
