// Stand-in for Autodesk AutoCAD (a CAD host): the block table of a drawing; it holds model space, the paper spaces and the
// block definitions.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class BlockTable : SymbolTable
    {
    }
}
