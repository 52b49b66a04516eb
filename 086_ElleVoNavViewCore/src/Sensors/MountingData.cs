/*
 * Describes how a sensor is mounted: three offsets as Length and three rotations as Angle. It
 * provides copying, an XML round trip, equality, a validity check and a text summary. The element
 * names written by ToXElement are the ones FromXElement looks up, so the two must be changed
 * together.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Sensors
{
    public class MountingData : IEquatable<MountingData>
    {
        public MountingData()
        {
            // Defaults are Length.EmptyDistance for offsets and Angle.Empty for rotations.
            XOffset = YOffset = ZOffset = Length.EmptyDistance;
            XRotation = YRotation = ZRotation = Angle.Empty;
        }

        public MountingData(MountingData other) {
            // Assigns the same six values that UpdateFrom does, so a new field must be added in
            // both places.
            XOffset = other.XOffset;
            YOffset = other.YOffset;
            ZOffset = other.ZOffset;
            XRotation = other.XRotation;
            YRotation = other.YRotation;
            ZRotation = other.ZRotation;
        }

        public void UpdateFrom(MountingData other) {
            XOffset = other.XOffset;
            YOffset = other.YOffset;
            ZOffset = other.ZOffset;
            XRotation = other.XRotation;
            YRotation = other.YRotation;
            ZRotation = other.ZRotation;
        }

        /// <summary>
        /// Writes the offsets first, then the rotations, each as a child named after its property.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                XOffset.ToXElement("XOffset"),
                YOffset.ToXElement("YOffset"),
                ZOffset.ToXElement("ZOffset"),
                XRotation.ToXElement("XRotation"),
                YRotation.ToXElement("YRotation"),
                ZRotation.ToXElement("ZRotation")
                );

        }

        public void FromXElement(XElement element)
        {
            if (element == null) return;
            // A missing child element casts to null and keeps the current value; a null element
            // changes nothing.
            XOffset = (Length?)element.Element("XOffset") ?? XOffset;
            YOffset = (Length?)element.Element("YOffset") ?? YOffset;
            ZOffset = (Length?)element.Element("ZOffset") ?? ZOffset;
            XRotation = (Angle?)element.Element("XRotation") ?? XRotation;
            YRotation = (Angle?)element.Element("YRotation") ?? YRotation;
            ZRotation = (Angle?)element.Element("ZRotation") ?? ZRotation;
        }

        public Length XOffset { get; set; }
        public Length YOffset { get; set; }
        public Length ZOffset { get; set; }
        public Angle XRotation { get; set; }
        public Angle YRotation { get; set; }
        public Angle ZRotation { get; set; }

       
        /// <summary>
        /// Equal only when all six values match under their == operators.
        /// </summary>
        public bool Equals(MountingData other) {
            if (other == null) return false;
            return XOffset == other.XOffset && YOffset == other.YOffset && ZOffset == other.ZOffset && XRotation == other.XRotation && YRotation == other.YRotation &&
                   ZRotation == other.ZRotation;
        }

        public bool IsValid() {
            // Any single invalid offset or rotation makes the whole mounting invalid.
            var valid = XOffset.IsValid && YOffset.IsValid && ZOffset.IsValid && XRotation.IsValid && YRotation.IsValid && ZRotation.IsValid;
            return valid; 
        }

        public override string ToString() {
            // Lists the rotations before the offsets, which is the reverse of the XML order.
            return string.Format(
                "rx: {0}, ry:{1}, rz:{2}, o/s: x:{3}, y:{4}, z:{5}", XRotation, YRotation, ZRotation, XOffset, YOffset, ZOffset);
        }
    }
}
