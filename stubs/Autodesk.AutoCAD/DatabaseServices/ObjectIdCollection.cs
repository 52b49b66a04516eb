// Stand-in for Autodesk AutoCAD (a CAD host): a list of object ids.
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class ObjectIdCollection : Collection<ObjectId>
    {
    }
}
