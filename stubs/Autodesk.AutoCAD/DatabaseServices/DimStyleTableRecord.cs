// Stand-in for Autodesk AutoCAD (a CAD host): a record of the dimstyle table.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DimStyleTableRecord : SymbolTableRecord
    {
    }
}
