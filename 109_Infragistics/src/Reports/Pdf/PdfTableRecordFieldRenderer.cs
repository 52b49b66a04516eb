/*
 * Adds a grid cell for a table record field to the row that the record renderer registered in
 * RenderedElements. It copies the field's column and row span, draws the table's grid lines on all
 * four sides and advances CurrentColumn. RenderFailed is returned when the registered parent is
 * not a grid row.
 */
using System.ComponentModel.Composition;

using Variant = System.Xml.XPath.XPathResultType;

using Infragistics.Reports.Instance;
using System.Xml.XPath;
using System.Xml;
using Infragistics.Reports.Engine;
using Infragistics.Documents.Reports.Report;
using Infragistics.Documents.Reports.Report.Grid;

namespace Infragistics.Reports.Pdf
{
	[ItemRenderer(ReportItemType = typeof(TableRecordField), Platform=new string[] { "PDF", "XPS" })]
	internal sealed class PdfTableRecordFieldRenderer : IReportItemRenderer
	{
		#region Methods

		public RenderResult BeginRender( IRenderableElementRenderer document, IRenderableElement element )
		{
			PdfDocument pdfDocument = document as PdfDocument;
			TableRecordField field = element as TableRecordField;

			if ( pdfDocument == null || field == null )
			{
				return RenderResult.RenderFailed;
			}
		
			IGridRow parentGridRow = pdfDocument.RenderedElements[field.Parent] as IGridRow;

			if ( parentGridRow == null )
			{
				return RenderResult.RenderFailed;
			}

			IGridCell grCell = parentGridRow.AddCell();

			grCell.ColSpan = field.ColumnSpan;
			grCell.RowSpan = field.RowSpan;

			// The field's grandparent is cast to Table without a check, so a field outside a table
			// throws here.
			Table table = (Table )field.Parent.Parent;
			Border border = PdfDocument.GetBorder( table.GridLinesThickness, table.GridLinesColor );
			grCell.Borders.Left = border ?? grCell.Borders.Left;
			grCell.Borders.Top = border ?? grCell.Borders.Top;
			grCell.Borders.Bottom = border ?? grCell.Borders.Bottom;
			grCell.Borders.Right = border ?? grCell.Borders.Right;

			// The cell height adds the grid line thickness to the content height, so a 20-point
			// item with 1-point lines gets a 21-point cell.
			grCell.Height = new FixedHeight( (float) ( field.Item.HeightInPt + table.GridLinesThickness.InPoints ) );
			pdfDocument.CurrentColumn++;

			return new RenderResult( grCell );
		}

		public RenderResult EndRender( IRenderableElementRenderer document, IRenderableElement element )
		{
			return RenderResult.DoNotRender;
		}

		#endregion //Methods
	}
}
