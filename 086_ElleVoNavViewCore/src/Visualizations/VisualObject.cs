/*
 * Holds how a drawing or model file is placed on its object: whether it is shown, its file,
 * offsets, orientation, rotation reference and scale. It copies, compares by value and round-trips
 * through XML; ToXElement names each element after its property and FromXElement reads the same
 * names back, keeping current values for any that are absent.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Rotations;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Visualizations
{
    /// <summary>
    /// A drawing or model file shown for an object, with its offsets from the object's reference
    /// point, its orientation and scale.
    /// </summary>
    public class VisualObject : IEquatable<VisualObject>
    {
        /// <summary>
        /// Whether the orientation is taken relative to grid north or true north.
        /// </summary>
        public enum RotationTypes
        {
            /// <summary>
            /// Grid is the first member, so it is the value of an unset RotationTypes; members are
            /// stored in XML by name.
            /// </summary>
            Grid,
            True
        }

        public VisualObject()
        {
            // A new object starts hidden, with no file, zero offsets, zero orientation angles, the
            // grid reference and a scale of one.
            UseVisual = false;
            FileName = string.Empty;
            Offsets = new Engineering3D();
            Orientation = new Rotation3D(0.0, 0.0, 0.0);
            RotationType = RotationTypes.Grid;
            ScaleFactor = Scale.One;
        }

        public VisualObject(VisualObject other)
        {
            UseVisual = other.UseVisual;
            FileName = other.FileName;
            // Offsets, Orientation and ScaleFactor are each rebuilt from the other's values rather
            // than shared.
            Offsets = new Engineering3D(other.Offsets);
            Orientation = new Rotation3D(other.Orientation);
            RotationType = other.RotationType;
            ScaleFactor = new Scale(other.ScaleFactor);
        }

        public VisualObject(XElement element) : this()
        {
            FromXElement(element);
        }

        public bool UseVisual { get; set; }
        public string FileName { get; set; }
        public Engineering3D Offsets { get; set; }
        public Rotation3D Orientation { get; set; }
        public RotationTypes RotationType { get; set; }
        public Scale ScaleFactor { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement(nameof(UseVisual), UseVisual),
                new XElement(nameof(FileName), FileName ?? string.Empty),
                Offsets.ToXElement(nameof(Offsets)),
                Orientation.ToXElement(nameof(Orientation)),
                new XElement(nameof(RotationType), RotationType),
                ScaleFactor.ToXElement(nameof(ScaleFactor)));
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

            // Text other than an XML boolean (true, false, 1 or 0) makes the cast throw
            // FormatException.
            UseVisual = (bool?)element.Element(nameof(UseVisual)) ?? UseVisual;
            FileName = (string)element.Element(nameof(FileName)) ?? FileName;
            var offsets = element.Element(nameof(Offsets));
            if (offsets != null)
            {
                Offsets = new Engineering3D(offsets);
            }

            var orientation = element.Element(nameof(Orientation));
            if (orientation != null)
            {
                Orientation = new Rotation3D(orientation);
            }

            // TryParse here is case-sensitive, so only the exact names Grid and True are taken;
            // anything else, or a missing element, keeps the current type.
            if (Enum.TryParse((string)element.Element(nameof(RotationType)), out RotationTypes rotationType))
            {
                RotationType = rotationType;
            }

            ScaleFactor = (Scale?)element.Element(nameof(ScaleFactor)) ?? ScaleFactor;
        }

        public bool Equals(VisualObject other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // The static Equals calls tolerate null Offsets or Orientation; ScaleFactor is
            // compared through its own Equals.
            return UseVisual == other.UseVisual
                && FileName == other.FileName
                && Equals(Offsets, other.Offsets)
                && Equals(Orientation, other.Orientation)
                && RotationType == other.RotationType
                && ScaleFactor.Equals(other.ScaleFactor);
        }

        public override bool Equals(object obj) => Equals(obj as VisualObject);

        /// <summary>
        /// Hashes only the file name, which equal objects share, so it agrees with Equals; a null
        /// name hashes to zero.
        /// </summary>
        public override int GetHashCode() => FileName?.GetHashCode() ?? 0;
    }
}
