// Stand-in for Autodesk AutoCAD (a CAD host): the vertices of a polyline hatch loop.
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class BulgeVertexCollection : Collection<BulgeVertex>
    {
    }
}
