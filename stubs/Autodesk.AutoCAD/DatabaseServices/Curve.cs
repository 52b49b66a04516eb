// Stand-in for Autodesk AutoCAD (a CAD host): base of the curves.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Curve : Entity
    {
        public virtual bool Closed => false;
    }
}
