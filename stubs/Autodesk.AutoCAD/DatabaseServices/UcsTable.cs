// Stand-in for Autodesk AutoCAD (a CAD host): the ucs table of a drawing.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class UcsTable : SymbolTable
    {
    }
}
