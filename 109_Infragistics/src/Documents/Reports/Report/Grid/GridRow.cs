using System;
using System.Collections.Generic;

namespace Infragistics.Documents.Reports.Report.Grid
{
	/// <summary>
	/// A row of a grid: its cells, left to right, and its height (auto: the tallest cell).
	/// </summary>
	internal class GridRow : IGridRow
	{
		private readonly Report _report;
		private readonly List<GridCell> _cells = new List<GridCell>();
		private Height _height = AutoHeight.Instance;
		private VerticalMargins _margins;

		public GridRow(Report report, IGrid parent)
		{
			_report = report;
			Parent = parent;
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

		public VerticalMargins Margins
		{
			get { return _margins ?? (_margins = new VerticalMargins()); }
			set { _margins = value; }
		}

		internal VerticalMargins MarginsResolved
		{
			get { return _margins ?? new VerticalMargins(); }
		}

		public bool KeepSolid { get; set; }

		public bool KeepWithNext { get; set; }

		/// <summary>
		/// Parent component.
		/// </summary>
		public IGrid Parent { get; }

		internal IList<GridCell> Cells
		{
			get { return _cells; }
		}

		public IGridCell AddCell()
		{
			var cell = new GridCell(_report, this);
			_cells.Add(cell);
			return cell;
		}
	}

	/// <summary>
	/// The row at the top of a grid.
	/// </summary>
	internal class GridHeader : GridRow, IGridHeader
	{
		public GridHeader(Report report, IGrid parent) :
			base(report, parent)
		{
		}

		/// <summary>
		/// Drawn again on each page the grid spans; grids are not split across pages by this writer.
		/// </summary>
		public bool Repeat { get; set; }
	}

	/// <summary>
	/// The row at the bottom of a grid.
	/// </summary>
	internal class GridFooter : GridRow, IGridFooter
	{
		public GridFooter(Report report, IGrid parent) :
			base(report, parent)
		{
		}

		/// <summary>
		/// Drawn again on each page the grid spans; grids are not split across pages by this writer.
		/// </summary>
		public bool Repeat { get; set; }
	}

	/// <summary>
	/// A row put between the rows of a grid when <see cref="Inner"/> is set.
	/// </summary>
	internal class GridDivider : GridRow, IGridDivider
	{
		public GridDivider(Report report, IGrid parent) :
			base(report, parent)
		{
		}

		public bool Inner { get; set; }
	}
}
