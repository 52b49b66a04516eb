using System;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Projection;

namespace Infragistics.Documents.Reports.Report.Grid
{
	/// <summary>
	/// A cell of a grid row, spanning one or more columns and rows; its content is stacked from the top and aligned
	/// in it.
	/// </summary>
	internal class GridCell : Container, IGridCell
	{
		private int _colSpan = 1;
		private int _rowSpan = 1;

		public GridCell(Report report, IGridRow parent) :
			base(report, parent)
		{
		}

		public int ColSpan
		{
			get { return _colSpan; }
			set { _colSpan = Math.Max(1, value); }
		}

		public int RowSpan
		{
			get { return _rowSpan; }
			set { _rowSpan = Math.Max(1, value); }
		}

		/// <summary>
		/// Parent component.
		/// </summary>
		public new IGridRow Parent
		{
			get { return (IGridRow)base.Parent; }
		}

		/// <summary>
		/// Resolved borders.
		/// </summary>
		public Borders BordersResolved
		{
			get { return Borders; }
		}

		/// <summary>
		/// Lays the cell out at a position and width given by the grid; the grid sets its final height.
		/// </summary>
		internal Composition LayoutCell(float left, float top, float width, float availableHeight, IGraphics graphics)
		{
			Reset();
			var area = (Composition)CreateArea(left, top, width, availableHeight, graphics);
			area.Background = Background;
			return area;
		}
	}
}
