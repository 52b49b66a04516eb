using System;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Projection;

namespace Infragistics.Documents.Reports.Report.Table
{
	/// <summary>
	/// A cell of a table row. The row gives it its width (<see cref="ActiveWidth"/>) and its height; the cell lays its
	/// content out from the top and is aligned in it by its alignment.
	/// </summary>
	internal class TableCell : Container, ITableCell
	{
		#region Members.

		private static readonly HorizontalMargins DefaultMargins = new HorizontalMargins();

		private HorizontalMargins _margins;
		private ITableRow _parent;

		#endregion //Members.


		#region Constructors.

		public TableCell(Report report, TableRow row) :
			base(report, row)
		{
		}

		#endregion //Constructors.


		#region Properties.

		/// <summary>
		/// The width the row gave the cell, borders and paddings included, margins not.
		/// </summary>
		public float ActiveWidth { get; set; }

		public new HorizontalMargins Margins
		{
			get { return _margins ?? (_margins = new HorizontalMargins()); }
			set { _margins = value; }
		}

		/// <summary>
		/// Unlike Margins, this getter never creates an instance.
		/// </summary>
		internal HorizontalMargins MarginsResolved
		{
			get { return _margins ?? DefaultMargins; }
		}

		internal Borders BordersResolved
		{
			get { return Borders; }
		}

		internal ContentAlignment AlignmentResolved
		{
			get { return Alignment; }
		}

		public new ITableRow Parent
		{
			get { return _parent; }
		}

		public override ElementType Type
		{
			get { return ElementType.TableCell; }
		}

		#endregion //Properties.


		#region Methods.

		public void InitializeParent(ITableRow parent)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}

			_parent = parent;
		}

		/// <summary>
		/// A fixed-width cell takes its width; any other takes its content's bounds. Margins are added.
		/// </summary>
		public override Bounds GetBounds(Composition composition, IGraphics graphics)
		{
			float margins = MarginsResolved.Left + MarginsResolved.Right;
			if (Width.Type == WidthType.Fixed)
			{
				float width = ((FixedWidth)Width).Value + margins;
				return new Bounds(width, width);
			}

			Bounds bounds = base.GetBounds(composition, graphics);
			return new Bounds(bounds.Min + margins, bounds.Max + margins);
		}

		/// <summary>
		/// Adds one area for the cell at the left of the composition's scene, <see cref="ActiveWidth"/> wide, holding
		/// the cell's content. Cells are placed whole; the row decides on breaks.
		/// </summary>
		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
		{
			if (_state == MeasureState.End)
			{
				return MeasureResult.Ok;
			}

			HorizontalMargins margins = MarginsResolved;
			Area area = CreateArea(composition.Scene.Left + margins.Left, composition.Scene.Top, ActiveWidth, Math.Max(0f, composition.Scene.Height), graphics);
			area.Background = Background;
			if (margins.Left > 0 || margins.Right > 0)
			{
				area.Margins = new Margins(margins.Left, margins.Right, 0, 0);
			}

			area.Parent = composition;
			composition.Content.Add(area);
			_state = MeasureState.End;
			return MeasureResult.Ok;
		}

		#endregion //Methods.
	}
}
