using System;

namespace Infragistics.Documents.Reports.Report.Grid
{
	/// <summary>
	/// A column of a grid: a fixed width, or a share of what fixed columns leave.
	/// </summary>
	internal class GridColumn : IGridColumn
	{
		private Width _width = AutoWidth.Instance;
		private HorizontalMargins _margins;

		public GridColumn(IGrid parent)
		{
			Parent = parent;
		}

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

		public HorizontalMargins Margins
		{
			get { return _margins ?? (_margins = new HorizontalMargins()); }
			set { _margins = value; }
		}

		/// <summary>
		/// Parent component.
		/// </summary>
		public IGrid Parent { get; }
	}
}
