namespace ElleVo.Maps3D.Lib3D.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Media.Media3D;
	using ElleVo.Maps3D.Lib3D.Core;
	using ElleVo.Maps3D.Models;

	/// <summary>
	/// The visuel object that can be used to manage a single 3D box.
	/// </summary>
	public class BoxControl : LodControlBase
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
		/// The boxes.
		/// </summary>
		private readonly Dictionary<int, ModelVisual3D> boxes = new Dictionary<int, ModelVisual3D>();

		/// <summary>
		/// The label
		/// </summary>
		private TaggedTextBillboardVisual3D label;

		/// <summary>
		/// Initializes a new instance of the <see cref="BoxControl"/> class
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="name">name of this model. used to automatically generate a resource key</param>
		public BoxControl(Guid id, string name, Map3D map3D, Point3D origin, ModelVisual3D boxVisual) : base(name, map3D)
		{
			// Content is assigned before the box and the origin update use it.
			this.Id = id;
			this.theModel = new Model3DGroup();
			this.Content = this.theModel;

			// The single box is always stored under key 0, so Exists is true only for id 0.
			this.boxes.Add(0, boxVisual);
			// Only the box's Content is shared into this group; the box visual itself is not added
			// as a child.
			this.theModel.Children.Add(boxVisual.Content);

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
		/// box exists
		/// </summary>
		public bool Exists(int id) => this.boxes.ContainsKey(id);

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
			// Only one label per control; later calls are ignored.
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

			// Without a transform Translation stays null and UpdateBillboard can change only the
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
		}

		/// <summary>
		/// The force update level of detail.
		/// </summary>
		protected override void ForceUpdateLevelOfDetail()
		{
			// The box has no levels of detail, so this forced update does nothing.
			this.UpdateLevelOfDetail(new Point3D(), null);
		}

		/// <summary>
		/// Set local camera position and frustum
		/// Update levels of details
		/// </summary>
		/// <param name="cameraPositionLocal">
		/// local (relative to <see cref="BoxControl"/> model origin) position of camera
		/// </param>
		/// <param name="frustumLocal">
		/// local (relative to <see cref="BoxControl"/> model origin) frustum
		/// </param>
		public override void UpdateLevelOfDetail(Point3D cameraPositionLocal, Frustum frustumLocal)
		{
		}
	}
}
