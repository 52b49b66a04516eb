// Stand-in for Autodesk AutoCAD (a CAD host): an insert of a block, placed at Position and turned by Rotation (radians,
// about Z).
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class BlockReference : Entity
    {
        public Point3d Position { get; set; }

        public double Rotation { get; set; }

        public ObjectId BlockTableRecord { get; }

        /// <summary>
        /// From block coordinates to the coordinates of the space that holds the reference.
        /// </summary>
        public Matrix3d BlockTransform =>
            Matrix3d.Displacement(new Vector3d(Position.X, Position.Y, Position.Z)) *
            Matrix3d.Rotation(Rotation, Vector3d.ZAxis, new Point3d(0, 0, 0));

        public override string ToString() => Describe($"Block={BlockTableRecord}\tPosition={F(Position)}\tRotation={F(Rotation)}");
    }
}
