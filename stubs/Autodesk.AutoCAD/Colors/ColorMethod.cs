// Stand-in for Autodesk AutoCAD (a CAD host): how a Color is given.
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod
    {
        ByLayer = 192,
        ByBlock = 193,
        ByColor = 194,
        ByAci = 195
    }
}
