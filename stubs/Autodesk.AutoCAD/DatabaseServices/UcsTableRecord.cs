// Stand-in for Autodesk AutoCAD (a CAD host): a record of the ucs table.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class UcsTableRecord : SymbolTableRecord
    {
    }
}
