// Stand-in for Autodesk AutoCAD (a CAD host): the layer table of a drawing.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class LayerTable : SymbolTable
    {
    }
}
