namespace ElleVo.Maps3D.Lib3D.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Media.Media3D;
	using ElleVo.Common.Extensions;
	using ElleVo.Maps3D.Lib3D.Core;
	using ElleVo.Maps3D.Models;
	using HelixToolkit.Wpf;

	/// <summary>
	/// Model that manages a set of arrows
	/// </summary>
	public class ArrowControlEx : LodControlBase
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
		private readonly Dictionary<int, ArrowVisual3D> tubes = new Dictionary<int, ArrowVisual3D>();

		/// <summary>
		/// The label
		/// </summary>
		private TaggedTextBillboardVisual3D label;

		/// <summary>
		/// Initializes a new instance of the <see cref="ArrowControlEx"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="name">
		/// name of this model. used to automatically generate a resource key
		/// </param>
		public ArrowControlEx(Guid id, string name, Map3D map3D, Point3D origin) : base(name, map3D)
		{
			// Content is assigned before UpdateModelOrigin runs its forced update.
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
			// Equals model origin plus the project center offset.
			this.Transform = new TranslateTransform3D(this.modelOrigin - new Point3D(-this.Map3D.ProjectCenter.OffsetX, -this.Map3D.ProjectCenter.OffsetY, -this.Map3D.ProjectCenter.OffsetZ));

			this.ForceUpdateLevelOfDetail();
		}

		/// <summary>
		/// arrow exists
		/// </summary>
		public bool ArrowExists(int id) => this.tubes.ContainsKey(id);

		/// <summary>
		/// Adds an arrow.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="points">The points.</param>
		/// <param name="material">The material.</param>
		/// <param name="diameter">The diameter.</param>
		/// <param name="addArrow">if set to <c>true</c> [add arrow].</param>
		public void AddArrow(int id, IList<Point3D> points, Material material, double diameter, bool addArrow = false)
		{
			// points must hold at least two entries; GetEndDirection indexes the last two.
			var tube = new ArrowVisual3D
			{
				Diameter = diameter,
				Material = material,
				BackMaterial = material,
				HeadLength = diameter * 1.5,
				Direction = GetEndDirection(points),
				Origin = points.FirstOrDefault()
			};

			this.tubes.Add(id, tube);
			// Duplicate ids throw from Dictionary.Add before the model is attached.
			this.theModel.Children.Add(tube.Model);
		}

		/// <summary>
		/// Get line segment direction vector
		/// </summary>
		/// <param name="points">polyline points</param>
		private static Vector3D GetEndDirection(IList<Point3D> points)
		{
			var lastPoint = points.Count - 1;
			var prevPoint = points.Count - 2;
			return points[lastPoint] - points[prevPoint];
		}

		/// <summary>
		/// Updates the arrow.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="points">The points.</param>
		/// <param name="material">The material.</param>
		/// <param name="diameter">The diameter.</param>
		public void UpdateArrow(int id, IList<Point3D> points, Material material = null, double? diameter = null)
		{
			if (points == null)
			{
				return;
			}

			// Builds a two-point list from the origin to points[1] - points[0], so the direction
			// comes from the first segment, not the last.
			var normalizedPoint = new List<Point3D>
				{
					new Point3D()
				};
			// Needs at least two points; fewer throws an index exception.
			normalizedPoint.Add((points[1] - points[0]).ToPoint3D());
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

				tube.Direction = GetEndDirection(normalizedPoint);
				tube.Origin = points.First();

				// UpdateModel runs later on the UI thread, so property changes made after this
				// call are also picked up.
				Application.Current.Dispatcher.InvokeWithoutBlocking(
					() =>
					{
						tube.UpdateModel();
					});
			}
		}

		/// <summary>
		/// Updates the arrow.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="material">The material.</param>
		public void UpdateArrow(int id, Material material)
		{
			if (!this.tubes.TryGetValue(id, out var tube))
			{
				return;
			}

			tube.Material = material;
			Application.Current.Dispatcher.InvokeWithoutBlocking(
				() =>
				{
					tube.UpdateModel();
				});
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
			Application.Current.Dispatcher.InvokeWithoutBlocking(
				() =>
				{
					tube.UpdateModel();
				});
		}

		/// <summary>
		/// Removes a tube.
		/// </summary>
		/// <param name="id">The id.</param>
		public void RemoveTube(int id)
		{
			if (this.tubes.TryGetValue(id, out var tube))
			{
				this.tubes.Remove(id);
				this.theModel.Children.Remove(tube.Model);
			}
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
		public void AddBillboard(string text, Brush foreground, Point3D origin, bool transform = true, Vector3D? translate = null, string font = "Arial", int fontSize = 13)
		{
			// Only one label is created; later calls are ignored.
			if (this.label != null)
			{
				return;
			}

			var family = new FontFamily(font);
			// The heaviest weight WPF accepts.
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

			// Without a transform Translation stays null and only the text can be updated later.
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

			this.Children.Add(this.label);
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

			// Stored relative to the model origin, which the control transform already adds.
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
			foreach (var tube in this.tubes.Values)
			{
				tube.Visible = this.IsVisible;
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
		/// local (relative to <see cref="ArrowControlEx"/> model origin) position of camera
		/// </param>
		/// <param name="frustumLocal">
		/// local (relative to <see cref="ArrowControlEx"/> model origin) frustum
		/// </param>
		public override void UpdateLevelOfDetail(Point3D cameraPositionLocal, Frustum frustumLocal)
		{
			// The camera and frustum are ignored; every arrow is simply rebuilt on the UI thread
			// without waiting.
			foreach (var tube in this.tubes.Values)
			{
				Application.Current.Dispatcher.InvokeWithoutBlocking(
					() =>
					{
						tube.UpdateModel();
					});
			}
		}
	}
}
