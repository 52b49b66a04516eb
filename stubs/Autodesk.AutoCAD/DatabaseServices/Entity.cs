// Stand-in for Autodesk AutoCAD (a CAD host): base of the drawable objects.
using System.Globalization;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Entity : DBObject
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);

        public ObjectId LayerId { get; set; }

        /// <summary>
        /// The name of the entity's layer; empty until the entity has a layer in a database.
        /// </summary>
        public string Layer => Database?.GetObjectById(LayerId) is LayerTableRecord layer ? layer.Name : string.Empty;

        /// <summary>
        /// The box around the entity, or null for an entity without extents.
        /// </summary>
        public virtual Extents3d? Bounds => null;

        /// <summary>
        /// As Bounds, but an entity without extents throws, as in AutoCAD.
        /// </summary>
        public Extents3d GeometricExtents => Bounds ?? throw new Runtime.Exception(Runtime.ErrorStatus.NullExtents);

        protected string Describe(string details)
        {
            return $"{GetType().Name}\tLayer={Layer}\tColor={Color}\t{details}";
        }

        protected static string F(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        protected static string F(Geometry.Point3d p) => $"{F(p.X)},{F(p.Y)},{F(p.Z)}";
    }
}
