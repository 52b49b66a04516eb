/*
 * Declares one table cell, of the type that AddCell on a row, header, footer or divider returns.
 * It has alignment, width, height, borders, paddings and background, but only horizontal margins;
 * the vertical margins sit on the rows, headers, footers and dividers. Its content factories match
 * ISegment's except for segments, headers and footers, so a cell can hold nested tables, a table
 * of contents, an index or page breaks.
 */
namespace Infragistics.Documents.Reports.Report.Table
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
	using Infragistics.Documents.Reports.Report.TOC;
	using Infragistics.Documents.Reports.Report.Tree;
	using Infragistics.Documents.Reports.Graphics;
	using Infragistics.Documents.Reports.Report.Text;

	internal interface ITableCell
	{
		ContentAlignment Alignment { get; set; }

		Width Width { get; set; }
		Height Height { get; set; }

		Borders Borders { get; set; }
		/// <summary>
		/// The margins are horizontal only, unlike the full Margins type used by segments.
		/// </summary>
		HorizontalMargins Margins { get; set; }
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
		ICondition AddCondition(IContainer container, bool fit);
		IStretcher AddStretcher();
		void AddDummy();
		void AddPageBreak();

		ITOC AddTOC();
		IIndex AddIndex();


		/// <summary>
		/// Parent is typed as ITableRow rather than object, so the owning row is available without
		/// a cast.
		/// </summary>
		ITableRow Parent { get; }
	}
}
