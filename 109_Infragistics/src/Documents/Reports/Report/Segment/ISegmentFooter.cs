/*
 * Declares the footer area of a segment, of the type ISegment.AddFooter returns. It has layout,
 * alignment, height, box styling and a Repeat flag, with a subset of the segment's content
 * factories. Compared with ISegment it lacks nested segments, chains, conditions, stretchers,
 * dummies, page breaks, a table of contents, an index and Parent.
 */
namespace Infragistics.Documents.Reports.Report.Segment
{
	using Infragistics.Documents;
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Report;
	using Infragistics.Documents.Reports.Report.Band;
	using Infragistics.Documents.Reports.Report.Flow;
	using Infragistics.Documents.Reports.Report.Grid;
	using Infragistics.Documents.Reports.Report.List;
	using Infragistics.Documents.Reports.Report.QuickList;
	using Infragistics.Documents.Reports.Report.QuickTable;
	using Infragistics.Documents.Reports.Report.QuickText;
	using Infragistics.Documents.Reports.Report.Table;
	using Infragistics.Documents.Reports.Report.Tree;
	using Infragistics.Documents.Reports.Graphics;
	using Infragistics.Documents.Reports.Report.Text;

	internal interface ISegmentFooter
	{
		bool Repeat { get; set; }

		/// <summary>
		/// Layout and Height appear here but not on ISegment, so footer sizing is set on the footer
		/// itself.
		/// </summary>
		Layout Layout { get; set; }
		ContentAlignment Alignment { get; set; }

		Height Height { get; set; }

		Borders Borders { get; set; }
		Margins Margins { get; set; }
		Paddings Paddings { get; set; }

		Background Background { get; set; }


		IQuickText AddQuickText(string text);
		IQuickImage AddQuickImage(Image image);
		IQuickList AddQuickList();
		IQuickTable AddQuickTable();

		IText AddText();
		IImage AddImage(Image image);
		IMetafile AddMetafile(Metafile metafile);
        IRule AddRule();
		IGap AddGap();
		IGroup AddGroup();
		IBand AddBand();
		ITable AddTable();
		IGrid AddGrid();
		IFlow AddFlow();
		IList AddList();
		ITree AddTree();
        ISite AddSite();
        ICanvas AddCanvas();
		IRotator AddRotator();
        /// <summary>
        /// A footer can add a named container, but it has no AddCondition to test that container.
        /// </summary>
        IContainer AddContainer(string name);
	}
}
