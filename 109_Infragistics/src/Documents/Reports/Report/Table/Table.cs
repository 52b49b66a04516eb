using System.Collections.Generic;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Projection;

namespace Infragistics.Documents.Reports.Report.Table
{
	/// <summary>
	/// A table: a header, rows (with the divider between them when it is inner) and a footer, stacked from the top.
	/// Each row shares the table's width among its cells. With Stretch the last row reaches down to the table's bottom.
	/// </summary>
	internal class Table : Box, ITable
	{
		#region Members.

		private readonly TableRowCollection _rows = new TableRowCollection();
		private TableHeader _header;
		private TableFooter _footer;
		private TableDivider _divider;

		#endregion //Members.


		#region Constructors.

		public Table(Report report, object parent) :
			base(report, parent)
		{
		}

		#endregion //Constructors.


		#region Properties.

		public ITableHeader Header
		{
			get
			{
				if (_header == null)
				{
					_header = new TableHeader(_report, this);
					_header.InitializeParent(this);
				}

				return _header;
			}
		}

		public ITableFooter Footer
		{
			get
			{
				if (_footer == null)
				{
					_footer = new TableFooter(_report, this);
					_footer.InitializeParent(this);
				}

				return _footer;
			}
		}

		public ITableDivider Divider
		{
			get
			{
				if (_divider == null)
				{
					_divider = new TableDivider(_report, this);
					_divider.InitializeParent(this);
				}

				return _divider;
			}
		}

		public TableRowCollection Rows
		{
			get { return _rows; }
		}

		/// <summary>
		/// The pattern last applied; new cells take their style from it.
		/// </summary>
		public TablePattern Pattern { get; private set; }

		public bool Stretch { get; set; }

		public override ElementType Type
		{
			get { return ElementType.Table; }
		}

		#endregion //Properties.


		#region Methods.

		public ITableRow AddRow()
		{
			var row = new TableRow(_report, this);
			if (Pattern != null)
			{
				Pattern.Row.Apply(row);
			}

			_rows.Add(row);
			row.InitializeParent(this);
			return row;
		}

		public void ApplyPattern(TablePattern pattern)
		{
			Pattern = pattern;
			pattern.Apply(this);
		}

		private IEnumerable<TableRow> LaidOutRows()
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

		protected override Area CreateArea(float left, float top, float width, float availableHeight, IGraphics graphics)
		{
			var composition = new Composition { Left = left, Top = top, Width = width, Borders = Borders, Paddings = Paddings };
			float? height = Height.Resolve(availableHeight);
			composition.Height = height ?? availableHeight;
			composition.ResetScene();

			TableRow last = null;
			foreach (TableRow row in LaidOutRows())
			{
				// The divider is laid out once between each pair of rows, so it starts afresh every time.
				row.Reset();
				row.Measure(composition, graphics, MeasureMode.Flush);
				last = row;
			}

			if (height == null && !Stretch)
			{
				composition.Height = composition.ActiveHeight + ExtraHeight;
				composition.ResetScene();
			}

			if (Stretch && last != null && composition.Content.Count >= last.Cells.Count && last.Cells.Count > 0)
			{
				last.Stretch(composition);
			}

			return composition;
		}

		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			foreach (TableRow row in LaidOutRows())
			{
				row.Process(visitor);
			}

			visitor.Exit(this);
		}

		public override void Reset()
		{
			foreach (TableRow row in LaidOutRows())
			{
				row.Reset();
			}

			base.Reset();
		}

		#endregion //Methods.
	}
}
