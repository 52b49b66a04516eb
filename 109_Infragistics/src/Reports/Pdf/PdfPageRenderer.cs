/*
 * Starts a new PDF report section for each report Page and gives it the page size and margins. It
 * then creates the SectionRoot site, on which section renderers place their content, and returns
 * DoNotRender because it draws nothing itself.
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
	[ItemRenderer(ReportItemType = typeof(Page), Platform=new string[] { "PDF", "XPS" })]
	internal sealed class PdfPageRenderer : IReportItemRenderer
	{
		#region Methods

		public RenderResult BeginRender( IRenderableElementRenderer document, IRenderableElement element )
		{
			PdfDocument pdfDocument = document as PdfDocument;
			Page page = element as Page;

			if ( pdfDocument == null || page == null )
			{
				return RenderResult.RenderFailed;
			}

			pdfDocument.Section = pdfDocument.PdfReport.AddSection();

			float width;
			float height;
			// Landscape swaps the paper dimensions, so a 612 by 792 point sheet becomes 792 wide
			// and 612 high.
			if ( page.PageSettings.Landscape )
			{
				width = (float) page.PageSettings.PaperSize.Height.InPoints;
				height = (float) page.PageSettings.PaperSize.Width.InPoints;
			}
			else
			{
				width = (float) page.PageSettings.PaperSize.Width.InPoints;
				height = (float) page.PageSettings.PaperSize.Height.InPoints;
			}

			pdfDocument.Section.PageSize = new PageSize( width, height );

			// All four margins are copied from the settings.
			if ( page.PageSettings.Margin != null )
			{
				// Without a margin object the section keeps its default margins.
				pdfDocument.Section.PageMargins.Left = (float) page.PageSettings.Margin.Left.InPoints;
				pdfDocument.Section.PageMargins.Top = (float) page.PageSettings.Margin.Top.InPoints;
				pdfDocument.Section.PageMargins.Right = (float) page.PageSettings.Margin.Right.InPoints;
				pdfDocument.Section.PageMargins.Bottom = (float) page.PageSettings.Margin.Bottom.InPoints;
			}

			// SectionRoot has to be set here because the section renderer adds each section's site
			// to it.
			pdfDocument.SectionRoot = pdfDocument.Section.AddSite();

			return RenderResult.DoNotRender;
		}

		public RenderResult EndRender( IRenderableElementRenderer document, IRenderableElement element )
		{
			return RenderResult.DoNotRender;
		}

		#endregion //Methods
	}
}
