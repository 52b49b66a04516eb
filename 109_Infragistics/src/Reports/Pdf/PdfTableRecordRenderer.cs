/*
 * Adds a row to the grid registered for a record's parent table, fixes its height, and registers
 * the row in RenderedElements under the record. That entry is how the field renderers find the row
 * for their cells. CurrentColumn is reset to 0 for each record, and RenderFailed is returned when
 * the registered entry is not an IGrid.
 */
using System.ComponentModel.Composition;

using Variant = System.Xml.XPath.XPathResultType;

using Infragistics.Reports.Instance;
using System.Xml.XPath;
using System.Xml;
using Infragistics.Reports.Engine;
using Infragistics.Documents.Reports.Report;


namespace Infragistics.Reports.Pdf
{
	[ItemRenderer(ReportItemType = typeof(TableRecord), Platform=new string[] { "PDF", "XPS" })]
	internal sealed class PdfTableRecordRenderer : IReportItemRenderer
	{
		#region Methods

		public RenderResult BeginRender( IRenderableElementRenderer document, IRenderableElement element )
		{
			PdfDocument pdfDocument = document as PdfDocument;
			TableRecord record = element as TableRecord;

			if ( pdfDocument == null || record == null)
			{
				return RenderResult.RenderFailed;
			}

			Infragistics.Documents.Reports.Report.Grid.IGrid parentGrid =
				pdfDocument.RenderedElements[record.Parent] as Infragistics.Documents.Reports.Report.Grid.IGrid;
			if ( parentGrid == null )
			{
				return RenderResult.RenderFailed;
			}

			Infragistics.Documents.Reports.Report.Grid.IGridRow newGridRow = parentGrid.AddRow();
			newGridRow.Height = new FixedHeight( (float) record.HeightInPt );

			// Without this entry the field renderer cannot find its parent row.
			pdfDocument.RenderedElements[record] = newGridRow;

			pdfDocument.CurrentColumn = 0;
			return RenderResult.DoNotRender;
		}

		public RenderResult EndRender( IRenderableElementRenderer document, IRenderableElement element )
		{
			return RenderResult.DoNotRender;
		}

		#endregion //Methods
	}
}
