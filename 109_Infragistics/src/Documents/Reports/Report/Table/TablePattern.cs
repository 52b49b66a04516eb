/*
 * Holds reusable formatting templates for tables and pushes them onto existing table elements.
 * TablePattern owns one header, footer, divider and row pattern, and each of those owns one
 * TableCellPattern. TablePattern.Apply works top-down: the section patterns first, then the
 * table's own borders, margins, paddings and background, then the row pattern on every row. Each
 * section or row pattern sets its own flags and margins and then applies its cell pattern to every
 * cell it holds at that moment. Cells added later get their settings through
 * TableRow.ApplyPattern, which reads the matching cell pattern from the table's Pattern.
 */
using System;
using System.Drawing;

namespace Infragistics.Documents.Reports.Report.Table
{
	/// <summary>
	/// Settings written onto a cell by Apply. The constructor fills Alignment, Borders and Margins.
	/// Paddings and Background stay null until their getters first run.
	/// </summary>
	internal class TableCellPattern
	{
		#region Members.
		
		private ContentAlignment _alignment = null;
		private Borders _borders = null;
		private HorizontalMargins _margins = null;
		private Paddings _paddings = null;
		private Background _background = null;

		#endregion //Members.


		#region Constructors.

		public TableCellPattern()
		{
			_alignment = new ContentAlignment();
			_borders = new Borders();
			_margins = new HorizontalMargins();
		}

		#endregion //Constructors.


		#region Properties.

		public ContentAlignment Alignment
		{
			get
			{
				return _alignment;
			}
			set
			{
				// Null is refused here and the constructor sets a value, so _alignment is never
				// null. The Background, Paddings and Margins setters take null as given.
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				_alignment = value;
			}
		}

		public Background Background
		{
			get
			{
				// Created on first read, so the getter never returns null even though Apply may
				// still pass a null field.
				if (_background == null)
				{
					_background = new Background();
				}

				return _background;
			}
			set
			{
				_background = value;
			}
		}

		public Borders Borders
		{
			get
			{
				return _borders;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				_borders = value;
			}
		}

		public Paddings Paddings
		{
			get
			{
				if (_paddings == null)
				{
					_paddings = new Paddings();
				}

				return _paddings;
			}
			set
			{
				_paddings = value;
			}
		}

		public HorizontalMargins Margins
		{
			get
			{
				return _margins;
			}
			set
			{
				_margins = value;
			}
		}

		#endregion //Properties.


		#region Public Methods.

		/// <summary>
		/// Writes each field to the cell as it stands, with no copying or checks here. Paddings or
		/// Background goes over as null if its getter was never read and its setter was never given
		/// a value.
		/// </summary>
		public void Apply(ITableCell cell)
		{
			if (cell == null)
			{
				throw new ArgumentNullException("cell");
			}

			cell.Alignment = _alignment;
			cell.Borders = _borders;
			cell.Margins = _margins;
			cell.Paddings = _paddings;
			cell.Background = _background;
		}

		#endregion //Public Methods.
	}

	/// <summary>
	/// Settings for a table's divider row: the Inner flag, vertical margins and a cell pattern.
	/// Cell has no setter, so the TableCellPattern made in the constructor is kept for this
	/// object's life and is edited in place.
	/// </summary>
	internal class TableDividerPattern
	{
		#region Members.
		
		private bool _inner = false;
		private VerticalMargins _margins = null;
		private TableCellPattern _cell = null;

		#endregion //Members.


		#region Constructors.

		public TableDividerPattern()
		{
			_margins = new VerticalMargins();
			_cell = new TableCellPattern();
		}

		#endregion //Constructors.


		#region Properties.

		public TableCellPattern Cell
		{
			get
			{
				return _cell;
			}
		}

		public bool Inner
		{
			get
			{
				return _inner;
			}
			set
			{
				_inner = value;
			}
		}

		public VerticalMargins Margins
		{
			get
			{
				return _margins;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				_margins = value;
			}
		}

		#endregion //Properties.


		#region Public Methods.

		public void Apply(ITableDivider divider)
		{
			if (divider == null)
			{
				throw new ArgumentNullException("divider");
			}

			divider.Inner = _inner;
			divider.Margins = _margins;

			// The cast requires a TableDivider, or an InvalidCastException is thrown. Only cells
			// already in the divider are styled.
			foreach (TableCell cell in ((TableDivider)divider).Cells)
			{
				_cell.Apply(cell);
			}
		}

		#endregion //Public Methods.
	}

	/// <summary>
	/// Same shape as the divider pattern, with Repeat in place of Inner. Apply copies both onto the
	/// footer before styling its cells.
	/// </summary>
	internal class TableFooterPattern
	{
		#region Members.

		private bool _repeat = false;
		private VerticalMargins _margins = null;
		private TableCellPattern _cell = null;
	
		#endregion //Members.


		#region Constructors.

		public TableFooterPattern()
		{
			_margins = new VerticalMargins();
			_cell = new TableCellPattern();
		}

		#endregion //Constructors.


		#region Properties.

		public TableCellPattern Cell
		{
			get
			{
				return _cell;
			}
		}

		public bool Repeat
		{
			get
			{
				return _repeat;
			}
			set
			{
				_repeat = value;
			}
		}

		public VerticalMargins Margins
		{
			get
			{
				return _margins;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				_margins = value;
			}
		}

		#endregion //Properties.


		#region Public Methods.

		public void Apply(ITableFooter footer)
		{
			if (footer == null)
			{
				throw new ArgumentNullException("footer");
			}

			footer.Repeat = _repeat;
			footer.Margins = _margins;

			// The cast requires a TableFooter. Cells added to the footer afterwards are styled by
			// TableFooter.ApplyPattern instead.
			foreach (TableCell cell in ((TableFooter)footer).Cells)
			{
				_cell.Apply(cell);
			}
		}

		#endregion //Public Methods.
	}

	/// <summary>
	/// Same shape as the footer pattern, applied to the table's header row.
	/// </summary>
	internal class TableHeaderPattern
	{
		#region Members.
		
		private bool _repeat = false;
		private VerticalMargins _margins = null;
		private TableCellPattern _cell = null;

		#endregion //Members.


		#region Constructors.

		public TableHeaderPattern()
		{
			_margins = new VerticalMargins();
			_cell = new TableCellPattern();
		}

		#endregion //Constructors.


		#region Properties.

		public TableCellPattern Cell
		{
			get
			{
				return _cell;
			}
		}

		public bool Repeat
		{
			get
			{
				return _repeat;
			}
			set
			{
				_repeat = value;
			}
		}

		public VerticalMargins Margins
		{
			get
			{
				return _margins;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				_margins = value;
			}
		}

		#endregion //Properties.


		#region Public Methods.

		public void Apply(ITableHeader header)
		{
			if (header == null)
			{
				throw new ArgumentNullException("header");
			}

			header.Repeat = _repeat;
			header.Margins = _margins;

			// The cast requires a TableHeader. Only the header's current cells are styled here.
			foreach (TableCell cell in ((TableHeader)header).Cells)
			{
				_cell.Apply(cell);
			}
		}

		#endregion //Public Methods.
	}

	/// <summary>
	/// Settings for body rows: margins only, plus one cell pattern. TableRow.ApplyPattern reuses
	/// that cell pattern for every cell added to a plain row.
	/// </summary>
	internal class TableRowPattern
	{
		#region Members.
		
		private VerticalMargins _margins = null;
		private TableCellPattern _cell = null;

		#endregion //Members.


		#region Constructors.

		public TableRowPattern()
		{
			_margins = new VerticalMargins();
			_cell = new TableCellPattern();
		}

		#endregion //Constructors.


		#region Properties.

		public TableCellPattern Cell
		{
			get
			{
				return _cell;
			}
		}

		public VerticalMargins Margins
		{
			get
			{
				return _margins;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				_margins = value;
			}
		}

		#endregion //Properties.


		#region Public Methods.

		public void Apply(ITableRow row)
		{
			if (row == null)
			{
				throw new ArgumentNullException("row");
			}

			row.Margins = _margins;

			// The cast requires a TableRow. Each existing cell receives the same cell pattern.
			foreach (TableCell cell in ((TableRow)row).Cells)
			{
				_cell.Apply(cell);
			}
		}

		#endregion //Public Methods.
	}

	/// <summary>
	/// Root pattern for a whole table. Header, Footer, Divider, Row and Borders are created by the
	/// constructor, and the four sub-patterns cannot be replaced. Margins, Paddings and Background
	/// are created lazily on first read.
	/// </summary>
	internal class TablePattern
	{
		#region Members.
		
		private TableHeaderPattern _header = null;
		private TableFooterPattern _footer = null;
		private TableDividerPattern _divider = null;
		private Borders _borders = null;
		private Margins _margins = null;
		private Paddings _paddings = null;
		private Background _background = null;
		private TableRowPattern _row = null;

		#endregion //Members.


		#region Constructors.

		public TablePattern()
		{
			_header = new TableHeaderPattern();
			_footer = new TableFooterPattern();
			_divider = new TableDividerPattern();
			_borders = new Borders();
			_row = new TableRowPattern();
		}

		#endregion //Constructors.


		#region Properties.

		public Background Background
		{
			get
			{
				if (_background == null)
				{
					_background = new Background();
				}

				return _background;
			}
			set
			{
				_background = value;
			}
		}

		public Borders Borders
		{
			get
			{
				return _borders;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				_borders = value;
			}
		}

		public TableDividerPattern Divider
		{
			get
			{
				return _divider;
			}
		}

		public TableFooterPattern Footer
		{
			get
			{
				return _footer;
			}
		}

		public TableHeaderPattern Header
		{
			get
			{
				return _header;
			}
		}

		public Paddings Paddings
		{
			get
			{
				if (_paddings == null)
				{
					_paddings = new Paddings();
				}

				return _paddings;
			}
			set
			{
				_paddings = value;
			}
		}

		public TableRowPattern Row
		{
			get
			{
				return _row;
			}
		}

		public Margins Margins
		{
			get
			{
				if (_margins == null)
				{
					_margins = new Margins();
				}

				return _margins;
			}
			set
			{
				_margins = value;
			}
		}

		#endregion //Properties.


		#region Public Methods.

		/// <summary>
		/// The table must be a Table, or the cast below throws. The sections are styled before the
		/// table's own properties, and rows come last. Margins, Paddings and Background reach the
		/// table as null if they were never read or set.
		/// </summary>
		public void Apply(ITable table)
		{
			if (table == null)
			{
				throw new ArgumentNullException("table");
			}

			_header.Apply(table.Header);
			_footer.Apply(table.Footer);
			_divider.Apply(table.Divider);
			table.Borders = _borders;
			table.Margins = _margins;
			table.Paddings = _paddings;
			table.Background = _background;

			foreach (TableRow row in ((Table)table).Rows)
			{
				_row.Apply(row);
			}
		}

		#endregion //Public Methods.
	}
}
