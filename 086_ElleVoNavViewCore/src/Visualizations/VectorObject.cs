/*
 * Holds where a 2D drawing sits relative to its object, builds the coordinate transform that
 * places it in a projected CRS, and round-trips its settings through XML. The defaults are an
 * identity placement: no offset, no rotation, unit scales, metres. FromXElement reads back what
 * ToXElement writes, element by element, and keeps the current value for anything absent.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Cad.Transform;

namespace ElleVo.NavViewCore.Visualizations
{
    /// <summary>
    /// A 2D drawing file shown for an object: the drawing's unit, and the offsets, rotation and
    /// scales that place its coordinates in the object's frame.
    /// </summary>
    public class VectorObject : IEquatable<VectorObject>
    {
        public VectorObject()
        {
            FileName = string.Empty;
            Offsets = new Engineering3D();
            Rotation = Angle.Empty;
            ScaleX = 1.0;
            ScaleY = 1.0;
            Unit = EngineeringCrsId.Metre;
        }

        public VectorObject(VectorObject other)
        {
            FileName = other.FileName;
            // Offsets gets a new Engineering3D built from the other's rather than the same
            // instance.
            Offsets = new Engineering3D(other.Offsets);
            Rotation = other.Rotation;
            ScaleX = other.ScaleX;
            ScaleY = other.ScaleY;
            Unit = other.Unit;
        }

        public string FileName { get; set; }
        public Engineering3D Offsets { get; set; }
        public Angle Rotation { get; set; }
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
        public EngineeringCrsId Unit { get; set; }

        /// <summary>
        /// The transform from the drawing's coordinates into the given projected CRS: offsets in
        /// the drawing unit, rotation about the drawing origin, then scale.
        /// </summary>
        public ICadCoordinateTransform CreateTransform(IProjectedCrs crs)
        {
            // Only the X and Y offsets reach the transform, as projected 2D values; Unit's numeric
            // value goes in as the drawing's code and the given CRS's code as the target.
            return EpsgProjectedCadTransform.Create(
                (int)Unit,
                crs.CrsCode,
                Offsets.X.Projected2DValue,
                Offsets.Y.Projected2DValue,
                Rotation.Radians,
                sx: ScaleX,
                sy: ScaleY);
        }

        public XElement ToXElement(XName name)
        {
            // A null FileName is written as empty; Unit is written by its enum name, the form
            // FromXElement parses.
            return new XElement(name,
                new XElement(nameof(FileName), FileName ?? string.Empty),
                Offsets.ToXElement(nameof(Offsets)),
                Rotation.ToXElement(nameof(Rotation)),
                new XElement(nameof(ScaleX), ScaleX),
                new XElement(nameof(ScaleY), ScaleY),
                new XElement(nameof(Unit), Unit));
        }

        /// <summary>
        /// Missing values keep the current ones.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // A missing FileName element casts to null and keeps the current name; an empty
            // element clears it.
            FileName = (string)element.Element(nameof(FileName)) ?? FileName;
            var offsets = element.Element(nameof(Offsets));
            if (offsets != null)
            {
                Offsets = new Engineering3D(offsets);
            }

            Rotation = (Angle?)element.Element(nameof(Rotation)) ?? Rotation;
            // The nullable double cast reads the number XElement wrote and throws FormatException
            // on text that is not a number.
            ScaleX = (double?)element.Element(nameof(ScaleX)) ?? ScaleX;
            ScaleY = (double?)element.Element(nameof(ScaleY)) ?? ScaleY;
            // A missing or unrecognised Unit leaves the unit as it was, because TryParse then
            // returns false.
            if (Enum.TryParse((string)element.Element(nameof(Unit)), out EngineeringCrsId unit))
            {
                Unit = unit;
            }
        }

        public bool Equals(VectorObject other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // The static Equals lets either Offsets be null without throwing.
            return FileName == other.FileName
                && Equals(Offsets, other.Offsets)
                && Rotation.Equals(other.Rotation)
                && ScaleX.Equals(other.ScaleX)
                && ScaleY.Equals(other.ScaleY)
                && Unit == other.Unit;
        }

        public override bool Equals(object obj) => Equals(obj as VectorObject);

        public override int GetHashCode() => FileName?.GetHashCode() ?? 0;
    }
}
