/*
 * Factory for vector shapes. Each Add method creates one shape of the named kind and returns it so
 * its properties can be set.
 */
namespace Infragistics.Documents.Reports.Report.Shapes
{
	internal interface IShapes
	{

        ILabel AddLabel();
        ILine AddLine();
        IPolyline AddPolyline();
        IPolygon AddPolygon();
        IRectangle AddRectangle();
        IEllipse AddEllipse();
        IArc AddArc();
        IPie AddPie();
        IPath AddPath();
	}
}
