using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Projection;

namespace Infragistics.Documents.Reports.Report.Grid
{
	/// <summary>
	/// A grid of cells in columns and rows. Fixed-width columns keep their width and the others share what is left
	/// equally; a row is as tall as its set height, or else as its tallest cell, and every cell in it takes that
	/// height. The header comes first, the footer last, and the divider goes between rows when it is inner.
	/// </summary>
	internal class Grid : Box, IGrid
	{
		#region Members.

		private readonly List<GridColumn> _columns = new List<GridColumn>();
		private readonly List<GridRow> _rows = new List<GridRow>();
		private GridHeader _header;
		private GridFooter _footer;
		private GridDivider _divider;

		#endregion //Members.


		#region Constructors.

		public Grid(Report report, object parent) :
			base(report, parent)
		{
		}

		#endregion //Constructors.


		#region Properties.

		public IGridHeader Header
		{
			get { return _header ?? (_header = new GridHeader(_report, this)); }
		}

		public IGridFooter Footer
		{
			get { return _footer ?? (_footer = new GridFooter(_report, this)); }
		}

		public IGridDivider Divider
		{
			get { return _divider ?? (_divider = new GridDivider(_report, this)); }
		}

		/// <summary>
		/// Kept for callers; grids are not split across pages by this writer.
		/// </summary>
		public bool Stretch { get; set; }

		public override ElementType Type
		{
			get { return ElementType.Grid; }
		}

		#endregion //Properties.


		#region Public Methods.

		public IGridColumn AddColumn()
		{
			var column = new GridColumn(this);
			_columns.Add(column);
			return column;
		}

		public IGridRow AddRow()
		{
			var row = new GridRow(_report, this);
			_rows.Add(row);
			return row;
		}

		public void ApplyPattern(GridPattern pattern)
		{
			throw new NotSupportedException("The report writer does not support grid patterns.");
		}

		#endregion //Public Methods.


		#region Internal Methods.

		/// <summary>
		/// The rows in the order they are laid out.
		/// </summary>
		private IEnumerable<GridRow> LaidOutRows()
		{
			if (_header != null && _header.Cells.Count > 0)
			{
				yield return _header;
			}

			bool divide = _divider != null && _divider.Inner && _divider.Cells.Count > 0;
			for (int i = 0; i < _rows.Count; i++)
			{
				if (divide && i > 0)
				{
					yield return _divider;
				}

				yield return _rows[i];
			}

			if (_footer != null && _footer.Cells.Count > 0)
			{
				yield return _footer;
			}
		}

		private float[] ColumnWidths(float width)
		{
			int count = _columns.Count;
			if (count == 0)
			{
				count = Math.Max(1, LaidOutRows().Select(r => r.Cells.Sum(c => c.ColSpan)).DefaultIfEmpty(1).Max());
				return Enumerable.Repeat(width / count, count).ToArray();
			}

			var widths = new float[count];
			float fixedWidth = 0f;
			int shared = 0;
			for (int i = 0; i < count; i++)
			{
				float? value = _columns[i].Width.Type == WidthType.Fixed ? _columns[i].Width.Resolve(width) : null;
				if (value.HasValue)
				{
					widths[i] = value.Value;
					fixedWidth += value.Value;
				}
				else
				{
					++shared;
				}
			}

			float share = shared > 0 ? Math.Max(0f, width - fixedWidth) / shared : 0f;
			for (int i = 0; i < count; i++)
			{
				if (_columns[i].Width.Type != WidthType.Fixed)
				{
					widths[i] = share;
				}
			}

			return widths;
		}

		protected override Area CreateArea(float left, float top, float width, float availableHeight, IGraphics graphics)
		{
			var composition = new Composition { Left = left, Top = top, Width = width, Borders = Borders, Paddings = Paddings };
			float? height = Height.Resolve(availableHeight);
			composition.Height = height ?? availableHeight;
			composition.ResetScene();

			Scene scene = composition.Scene;
			float[] widths = ColumnWidths(scene.Width);
			var starts = new float[widths.Length + 1];
			starts[0] = scene.Left;
			for (int i = 0; i < widths.Length; i++)
			{
				starts[i + 1] = starts[i] + widths[i];
			}

			// Rows still covered by a cell spanning down from an earlier row, per column.
			var busy = new int[widths.Length];
			var spanning = new List<Tuple<GridCell, Composition, int>>();
			int rowIndex = 0;
			foreach (GridRow row in LaidOutRows())
			{
				VerticalMargins margins = row.MarginsResolved;
				float rowTop = scene.Top + composition.ActiveHeight + margins.Top;
				float residual = composition.ResidualHeight - margins.Top - margins.Bottom;
				var placed = new List<Tuple<GridCell, Composition>>();
				float tallest = 0f;
				int column = 0;
				foreach (GridCell cell in row.Cells)
				{
					while (column < widths.Length && busy[column] > 0)
					{
						++column;
					}

					if (column >= widths.Length)
					{
						// More cells than columns: the rest have no place in the grid.
						break;
					}

					int span = Math.Min(cell.ColSpan, widths.Length - column);
					Composition area = cell.LayoutCell(starts[column], rowTop, starts[column + span] - starts[column], Math.Max(0f, residual), graphics);
					area.Parent = composition;
					composition.Content.Add(area);

					if (cell.RowSpan > 1)
					{
						spanning.Add(Tuple.Create(cell, area, rowIndex + cell.RowSpan - 1));
						for (int i = column; i < column + span; i++)
						{
							busy[i] = cell.RowSpan;
						}
					}
					else
					{
						placed.Add(Tuple.Create(cell, area));
						tallest = Math.Max(tallest, area.Height);
					}

					column += span;
				}

				float rowHeight = row.Height.Resolve(Math.Max(0f, residual)) ?? tallest;
				foreach (var entry in placed)
				{
					Fit(entry.Item2, entry.Item1, rowTop + rowHeight);
				}

				foreach (var entry in spanning.Where(s => s.Item3 == rowIndex).ToList())
				{
					Fit(entry.Item2, entry.Item1, Math.Max(rowTop + rowHeight, entry.Item2.Top + entry.Item2.Height));
					spanning.Remove(entry);
				}

				for (int i = 0; i < busy.Length; i++)
				{
					if (busy[i] > 0)
					{
						--busy[i];
					}
				}

				composition.ActiveHeight += rowHeight + margins.Top + margins.Bottom;
				++rowIndex;
			}

			// Cells spanning past the last row end with the grid.
			foreach (var entry in spanning)
			{
				Fit(entry.Item2, entry.Item1, Math.Max(scene.Top + composition.ActiveHeight, entry.Item2.Top + entry.Item2.Height));
			}

			if (height == null)
			{
				composition.Height = composition.ActiveHeight + ExtraHeight;
				composition.ResetScene();
			}

			return composition;
		}

		/// <summary>
		/// Makes the cell's area reach down to <paramref name="bottom"/> and aligns its content again.
		/// </summary>
		private static void Fit(Composition area, GridCell cell, float bottom)
		{
			area.Height = bottom - area.Top;
			area.ResetScene();
			Composition.AlignHorizontal(area, cell.Alignment, Layout.Vertical);
			Composition.AlignVertical(area, cell.Alignment, Layout.Vertical);
		}

		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			foreach (GridRow row in LaidOutRows())
			{
				foreach (GridCell cell in row.Cells)
				{
					cell.Process(visitor);
				}
			}

			visitor.Exit(this);
		}

		#endregion //Internal Methods.
	}
}
