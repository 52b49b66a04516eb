/*
 * Renders a report Table as a site on the current section root with a grid inside it. The table's
 * outer borders sit on the site and the grid fills the space within them. The document's Columns
 * array and CurrentColumn counter are also reset here for the rows and fields that follow.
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
	[ItemRenderer(ReportItemType = typeof(Table), Platform=new string[] { "PDF", "XPS" })]
	internal sealed class PdfTableRenderer : IReportItemRenderer
	{
		#region Methods

		public RenderResult BeginRender( IRenderableElementRenderer document, IRenderableElement element )
		{
			PdfDocument pdfDocument = document as PdfDocument;
			Table table = element as Table;

			if ( pdfDocument == null || table == null)
			{
				return RenderResult.RenderFailed;
			}

			ISite tblsite = pdfDocument.CurrentRoot.AddSite((float)table.PositionXInPt, (float)table.PositionYInPt);
			IGrid grid = tblsite.AddGrid(0, 0);
			pdfDocument.Columns = new IGridColumn[table.ColumnsCount];
			double tableWidth = table.WidthInPt;
			double tableHeight = table.HeightInPt;
			// Grid size is the table size less borders, so a 300-point table with 2-point side
			// borders gets a 296-point grid.
			double gridWidth = tableWidth - ( table.BorderThickness.Left.InPoints + table.BorderThickness.Right.InPoints );
			double gridHeight = tableHeight - ( table.BorderThickness.Top.InPoints + table.BorderThickness.Bottom.InPoints );

			// Columns are added only when a width is given for every column, with widths converted
			// from pixels to points. Otherwise the array keeps its length, all its entries stay
			// null and the grid gets no explicit columns.
			if ( table.ColumnWidths.Count == table.ColumnsCount )
			{
				for ( int i = 0; i < table.ColumnsCount; i++ )
				{
					pdfDocument.Columns[i] = grid.AddColumn();
					pdfDocument.Columns[i].Width = new FixedWidth((float)(Measure.ConvertTo(table.ColumnWidths[i], Unit.Pixel, Unit.Point)));
				}
			}

			tblsite.Width = new FixedWidth( (float) tableWidth );
			tblsite.Height = new FixedHeight( (float) tableHeight );

			grid.Width = new FixedWidth( (float) gridWidth );
			grid.Height = new FixedHeight( (float) gridHeight );

			// If GetDoubledBorder returns null, the site takes the grid's matching border.
			tblsite.Borders.Left = PdfDocument.GetDoubledBorder( table.BorderThickness.Left, table.BorderColor ) ?? grid.Borders.Left;
			tblsite.Borders.Top = PdfDocument.GetDoubledBorder( table.BorderThickness.Top, table.BorderColor ) ?? grid.Borders.Top;
			tblsite.Borders.Right = PdfDocument.GetDoubledBorder( table.BorderThickness.Right, table.BorderColor ) ?? grid.Borders.Right;
			tblsite.Borders.Bottom = PdfDocument.GetDoubledBorder( table.BorderThickness.Bottom, table.BorderColor ) ?? grid.Borders.Bottom;

			Border border = PdfDocument.GetBorder( table.GridLinesThickness, table.GridLinesColor );
			// Grid lines apply to every grid edge; with no border, the grid's left border is
			// reused for all of them.
			grid.Borders.All = border ?? grid.Borders.Left;
			pdfDocument.CurrentColumn = 0;

			return new RenderResult( grid );
		}

		public RenderResult EndRender( IRenderableElementRenderer document, IRenderableElement element )
		{
			return RenderResult.DoNotRender;
		}

		#endregion //Methods
	}
}
