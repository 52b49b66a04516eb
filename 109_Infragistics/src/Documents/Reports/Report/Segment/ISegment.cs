/*
 * Declares a flowing report segment. It has alignment, box styling (borders, margins, paddings,
 * background) and a stretch flag, plus factory methods that append content and return it for
 * configuration. Unlike the stationery methods, none of these take coordinates. A segment can hold
 * nested segments, a header and footer, page breaks, a table of contents and an index, and Parent
 * returns its owner as an untyped object.
 */
namespace Infragistics.Documents.Reports.Report.Segment
{
	using Infragistics.Documents;
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Report;
	using Infragistics.Documents.Reports.Report.Band;
	using Infragistics.Documents.Reports.Report.Flow;
	using Infragistics.Documents.Reports.Report.Grid;
	using Infragistics.Documents.Reports.Report.Index;
	using Infragistics.Documents.Reports.Report.List;
	using Infragistics.Documents.Reports.Report.QuickList;
	using Infragistics.Documents.Reports.Report.QuickTable;
	using Infragistics.Documents.Reports.Report.QuickText;
	using Infragistics.Documents.Reports.Report.Table;
	using Infragistics.Documents.Reports.Report.TOC;
	using Infragistics.Documents.Reports.Report.Tree;
	using Infragistics.Documents.Reports.Graphics;
	using Infragistics.Documents.Reports.Report.Text;

	internal interface ISegment
	{
		ContentAlignment Alignment { get; set; }

		Borders Borders { get; set; }
		Margins Margins { get; set; }
		Paddings Paddings { get; set; }

		Background Background { get; set; }

		bool Stretch { get; set; }


		ISegmentHeader AddHeader();

		ISegmentFooter AddFooter();

		ISegment  AddSegment();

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
		IChain AddChain();
		IBand AddBand();
		ITable AddTable();
		IGrid AddGrid();
		IFlow AddFlow();
		IList AddList();
		ITree AddTree();
        ISite AddSite();
        ICanvas AddCanvas();
		IRotator AddRotator();
        IContainer AddContainer(string name);
        /// <summary>
        /// The first argument is an IContainer, for example one returned by AddContainer, and it is
        /// paired with a fit flag.
        /// </summary>
        ICondition AddCondition(IContainer container, bool fit);
        IStretcher AddStretcher();
		/// <summary>
		/// AddDummy and AddPageBreak return nothing, so what they insert cannot be configured
		/// afterwards.
		/// </summary>
		void AddDummy();
		void AddPageBreak();

		ITOC AddTOC();
		IIndex AddIndex();

		object Parent { get; }
	}
}
