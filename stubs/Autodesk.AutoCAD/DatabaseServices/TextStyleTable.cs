// Stand-in for Autodesk AutoCAD (a CAD host): the textstyle table of a drawing.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class TextStyleTable : SymbolTable
    {
    }
}
