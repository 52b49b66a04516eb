using System;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Projection;

namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// An element laid out as one box: its size, borders, margins, paddings and background. It either flows below
	/// what came before it in its composition, or is placed at a position of its own.
	/// </summary>
	internal abstract class Box : Element
	{
		#region Members.

		private Width _width = AutoWidth.Instance;
		private Height _height = AutoHeight.Instance;
		private Borders _borders;
		private Margins _margins;
		private Paddings _paddings;
		private ContentAlignment _alignment;

		#endregion //Members.


		#region Constructors.

		protected Box(Report report, object parent) :
			base(report)
		{
			Parent = parent;
		}

		#endregion //Constructors.


		#region Properties.

		public Width Width
		{
			get { return _width; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				_width = value;
			}
		}

		public Height Height
		{
			get { return _height; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				_height = value;
			}
		}

		public Borders Borders
		{
			get { return _borders ?? (_borders = new Borders()); }
			set { _borders = value; }
		}

		public Margins Margins
		{
			get { return _margins ?? (_margins = new Margins()); }
			set { _margins = value; }
		}

		public Paddings Paddings
		{
			get { return _paddings ?? (_paddings = new Paddings()); }
			set { _paddings = value; }
		}

		public Background Background { get; set; }

		public ContentAlignment Alignment
		{
			get { return _alignment ?? (_alignment = new ContentAlignment()); }
			set { _alignment = value; }
		}

		public bool KeepSolid { get; set; }

		/// <summary>
		/// Parent component.
		/// </summary>
		public object Parent { get; }

		/// <summary>
		/// True when the box is placed at <see cref="PlacedLeft"/>, <see cref="PlacedTop"/> of its composition's
		/// scene instead of flowing.
		/// </summary>
		internal bool Placed { get; private set; }

		internal float PlacedLeft { get; private set; }

		internal float PlacedTop { get; private set; }

		/// <summary>
		/// The room borders and paddings take across.
		/// </summary>
		internal float ExtraWidth
		{
			get
			{
				return Borders.LeftWidth(_borders) + Borders.RightWidth(_borders) +
					(_paddings != null ? _paddings.Left + _paddings.Right : 0f);
			}
		}

		/// <summary>
		/// The room borders and paddings take down.
		/// </summary>
		internal float ExtraHeight
		{
			get
			{
				return Borders.TopWidth(_borders) + Borders.BottomWidth(_borders) +
					(_paddings != null ? _paddings.Top + _paddings.Bottom : 0f);
			}
		}

		#endregion //Properties.


		#region Methods.

		internal void Place(float left, float top)
		{
			Placed = true;
			PlacedLeft = left;
			PlacedTop = top;
		}

		/// <summary>
		/// Lays the box out as one area: at its own position, or below the content already in the composition.
		/// Boxes do not break across pages; they are placed whole.
		/// </summary>
		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
		{
			Scene scene = composition.Scene;
			float marginLeft = _margins != null ? _margins.Left : 0f;
			float marginRight = _margins != null ? _margins.Right : 0f;
			float marginTop = _margins != null ? _margins.Top : 0f;
			float marginBottom = _margins != null ? _margins.Bottom : 0f;

			float left, top, availableWidth, availableHeight;
			if (Placed)
			{
				left = scene.Left + PlacedLeft;
				top = scene.Top + PlacedTop;
				availableWidth = scene.Width - PlacedLeft;
				availableHeight = scene.Height - PlacedTop;
			}
			else
			{
				left = scene.Left + marginLeft;
				top = scene.Top + composition.ActiveHeight + marginTop;
				availableWidth = scene.Width - marginLeft - marginRight;
				availableHeight = composition.ResidualHeight - marginTop - marginBottom;
			}

			availableWidth = Math.Max(0f, availableWidth);
			availableHeight = Math.Max(0f, availableHeight);
			float width = _width.Resolve(availableWidth) ?? GetAutoWidth(composition, graphics, availableWidth);

			Area area = CreateArea(left, top, width, availableHeight, graphics);
			area.Borders = _borders;
			area.Paddings = _paddings;
			area.Background = Background;
			area.Margins = _margins;
			area.Floating = Placed;
			area.Parent = composition;
			composition.Content.Add(area);

			if (!Placed)
			{
				composition.ActiveHeight += area.Height + marginTop + marginBottom;
			}

			_state = MeasureState.End;
			return MeasureResult.Ok;
		}

		/// <summary>
		/// The width an auto-width box takes: all the width there is, unless overridden.
		/// </summary>
		protected virtual float GetAutoWidth(Composition composition, IGraphics graphics, float availableWidth)
		{
			return availableWidth;
		}

		/// <summary>
		/// The height: the set height, or the content's height with borders and paddings.
		/// </summary>
		protected float ResolveHeight(float availableHeight, float contentHeight)
		{
			return _height.Resolve(availableHeight) ?? contentHeight + ExtraHeight;
		}

		/// <summary>
		/// Creates the box's area with its content, at the given position and width.
		/// </summary>
		protected abstract Area CreateArea(float left, float top, float width, float availableHeight, IGraphics graphics);

		/// <summary>
		/// Measures the element alone, in a scene as wide as a Letter page unless its width is fixed.
		/// </summary>
		public Size Measure()
		{
			float width = _width.Resolve(PageSize.Letter.Width) ?? PageSize.Letter.Width;
			var composition = new Composition { Width = width, Height = float.MaxValue / 4 };
			composition.ResetScene();
			bool placed = Placed;
			Placed = false;
			try
			{
				Reset();
				Measure(composition, _report.MeasureGraphics, MeasureMode.Flush);
				Area area = composition.Content[composition.Content.Count - 1];
				return new Size(area.Width, area.Height);
			}
			finally
			{
				Placed = placed;
				Reset();
			}
		}

		#endregion //Methods.
	}
}
