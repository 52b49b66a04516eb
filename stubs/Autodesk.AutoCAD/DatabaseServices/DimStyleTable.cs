// Stand-in for Autodesk AutoCAD (a CAD host): the dimstyle table of a drawing.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DimStyleTable : SymbolTable
    {
    }
}
