/*
 * Declares the caption of a tree node, of the type INode.Caption returns. It has layout,
 * alignment, width, height, box styling and a KeepSolid flag. Its content factories match
 * ISegment's apart from segments, headers and footers, so a caption can hold tables, nested trees,
 * a table of contents or an index as well as text.
 */
namespace Infragistics.Documents.Reports.Report.Tree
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

	internal interface ICaption
	{
		Layout Layout { get; set; }
		ContentAlignment Alignment { get; set; }

		Width Width { get; set; }
		Height Height { get; set; }

		Borders Borders { get; set; }
		Margins Margins { get; set; }
		Paddings Paddings { get; set; }

		Background Background { get; set; }

		bool KeepSolid { get; set; }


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
		void AddDummy();
		/// <summary>
		/// These two methods return nothing, so what they insert cannot be configured afterwards.
		/// </summary>
		void AddPageBreak();

		ITOC AddTOC();

		IIndex AddIndex();
	}
}
