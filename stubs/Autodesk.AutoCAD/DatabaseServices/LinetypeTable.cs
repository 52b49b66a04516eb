// Stand-in for Autodesk AutoCAD (a CAD host): the linetype table of a drawing.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class LinetypeTable : SymbolTable
    {
    }
}
