/*
 * Declares stationery content placed at fixed coordinates. Every Add method takes a left and top
 * position and returns the new element so the caller can fill it. Each method also has an overload
 * that adds a trailing rotation angle. Shapes exposes a separate factory for vector shapes, and
 * Repeat is a flag carried with the stationery.
 */
namespace Infragistics.Documents.Reports.Report.Section
{
	using Infragistics.Documents;
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Report;
	using Infragistics.Documents.Reports.Report.Band;
	using Infragistics.Documents.Reports.Report.Flow;
	using Infragistics.Documents.Reports.Report.Grid;
	using Infragistics.Documents.Reports.Report.List;
	using Infragistics.Documents.Reports.Report.Table;
	using Infragistics.Documents.Reports.Report.Tree;
	using Infragistics.Documents.Reports.Report.Shapes;
	using Infragistics.Documents.Reports.Report.Segment;
	using Infragistics.Documents.Reports.Graphics;
	using Infragistics.Documents.Reports.Report.Text;

	internal interface IStationery
	{
		bool Repeat { get; set; }

		IShapes Shapes { get; }

		/// <summary>
		/// Each pair of overloads differs only by the trailing angle argument, so code that never
		/// rotates can stay on the two-argument form.
		/// </summary>
		IText AddText(float left,float top);
		IText AddText(float left,float top,float angle);
		/// <summary>
		/// The image and metafile methods take the source object first, then the same position and
		/// optional angle as the other methods.
		/// </summary>
		IImage AddImage(Image image,float left,float top);
		IImage AddImage(Image image,float left,float top,float angle);
		IMetafile AddMetafile(Metafile metafile,float left,float top);
		IMetafile AddMetafile(Metafile metafile,float left,float top,float angle);
		IRule AddRule(float left,float top);
		IRule AddRule(float left,float top,float angle);
		IGroup AddGroup(float left,float top);
		IGroup AddGroup(float left,float top,float angle);
		IBand AddBand(float left,float top);
		IBand AddBand(float left,float top,float angle);
		ITable AddTable(float left,float top);
		ITable AddTable(float left,float top,float angle);
		IGrid AddGrid(float left,float top);
		IGrid AddGrid(float left,float top,float angle);
		IFlow AddFlow(float left,float top);
		IFlow AddFlow(float left,float top,float angle);
		IList AddList(float left,float top);
		IList AddList(float left,float top,float angle);
		ITree AddTree(float left,float top);
		ITree AddTree(float left,float top,float angle);
		ISite AddSite(float left,float top);
		ISite AddSite(float left,float top,float angle);
		ICanvas AddCanvas(float left,float top);
		ICanvas AddCanvas(float left,float top,float angle);
	}
}
