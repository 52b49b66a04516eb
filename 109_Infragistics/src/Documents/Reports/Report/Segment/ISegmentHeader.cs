/*
 * Declares the header area of a segment, of the type ISegment.AddHeader returns. Its members match
 * ISegmentFooter one for one: a Repeat flag, layout, alignment, height, box styling and the same
 * reduced set of content factories. There are no nested segments, chains, conditions, page breaks,
 * table of contents, index or Parent.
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

	internal interface ISegmentHeader
	{
		bool Repeat { get; set; }

		/// <summary>
		/// Layout and Height are header-level settings; ISegment itself has neither.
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
        /// AddContainer is offered, but there is no AddCondition here to use the container.
        /// </summary>
        IContainer AddContainer(string name);
	}
}
