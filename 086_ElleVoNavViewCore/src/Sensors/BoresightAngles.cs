/*
 * Holds the three boresight angles alpha, beta and gamma. It supports copying, an XML round trip,
 * equality and a validity check. ToXElement writes Alpha, Beta and Gamma child elements under the
 * given name, and FromXElement reads the same names back.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Sensors
{
    public class BoresightAngles : IEquatable<BoresightAngles>
    {
        public BoresightAngles()
        {
            // A new instance starts with all three angles set to Angle.Empty.
            Beta = Gamma = Alpha = Angle.Empty;
        }

        public BoresightAngles(BoresightAngles other) {
            UpdateFrom(other);
        }

        public void UpdateFrom(BoresightAngles other)
        {
            // Builds new Angle instances from the other's values instead of assigning them
            // directly.
            Alpha = new Angle(other.Alpha);
            Beta = new Angle(other.Beta);
            Gamma = new Angle(other.Gamma);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                Alpha.ToXElement("Alpha"),
                Beta.ToXElement("Beta"),
                Gamma.ToXElement("Gamma"));
        }

        public void FromXElement(XElement element)
        {
            if (element == null) return;
            // A missing child element casts to null and keeps the current angle, and a null
            // element leaves all three unchanged.
            Alpha = (Angle?)element.Element("Alpha") ?? Alpha;
            Beta = (Angle?)element.Element("Beta") ?? Beta;
            Gamma = (Angle?)element.Element("Gamma") ?? Gamma;
        }
        public Angle Beta { get; set; }

        public Angle Alpha { get; set; }

        public Angle Gamma { get; set; }


        public bool Equals(BoresightAngles other)
        {
            if (other == null) return false;
            // Compares all three angles with the Angle == operator, in any order.
            return Beta == other.Beta && Alpha == other.Alpha && Gamma == other.Gamma;
        }


        public bool IsValid()
        {
            // True only when every one of the three angles is valid.
            return Alpha.IsValid && Beta.IsValid && Gamma.IsValid;
        }

        public override string ToString() {
            return string.Format("α:{0} β:{1} γ:{2}", Alpha, Beta, Gamma);
        }

    }
}
