/*
 * Adds a site for a report Section to the page's SectionRoot, at the section's position and with a
 * fixed height. It stores that site as CurrentRoot and the Section as CurrentSection, which the
 * label and table renderers use as their placement target. SectionRoot must already exist, so the
 * page renderer has to run first.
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
	[ItemRenderer(ReportItemType = typeof(Section), Platform=new string[] { "PDF", "XPS" })]
	internal sealed class PdfSectionRenderer : IReportItemRenderer
	{
		#region Methods

		public RenderResult BeginRender( IRenderableElementRenderer document, IRenderableElement element )
		{
			PdfDocument pdfDocument = document as PdfDocument;
			Section section = element as Section;

			if ( pdfDocument == null || section == null )
			{
				return RenderResult.RenderFailed;
			}

			ISite site = pdfDocument.SectionRoot.AddSite( (float) section.PositionXInPt, (float) section.PositionYInPt );
			site.Height = new FixedHeight( (float) section.HeightInPt );

			pdfDocument.CurrentRoot = site;
			pdfDocument.CurrentSection = section;
			// A null background leaves the site's own.
			site.Background = PdfDocument.GetBackground( section.Background.Value ) ?? site.Background;
			return RenderResult.DoNotRender;
		}

		public RenderResult EndRender( IRenderableElementRenderer document, IRenderableElement element )
		{
			return RenderResult.DoNotRender;
		}

		#endregion //Methods
	}
}
