// Stand-in for Autodesk AutoCAD (a CAD host): a record of the linetype table.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class LinetypeTableRecord : SymbolTableRecord
    {
    }
}
