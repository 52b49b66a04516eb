// Stand-in for Autodesk AutoCAD (a CAD host): the curves of a hatch loop.
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.Geometry
{
    public class Curve2dCollection : Collection<Curve2d>
    {
    }
}
