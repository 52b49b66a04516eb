using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using System;
using System.Xml.Linq;

namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Editable settings for a RelativeStaticTarget: the common target fields plus a lever arm. It
    /// has copy and XML constructors, and serialization appends a LeverArm element after the base
    /// fields.
    /// </summary>
    public class RelativeStaticTargetConfig : TargetConfig, IEquatable<RelativeStaticTargetConfig>
    {
        public RelativeStaticTargetConfig(Guid id) : base(id)
        {
            // Starts from the parameterless Engineering3D, whereas the XML constructor passes
            // Engineering3D.Zero as its fallback.
            LeverArm = new Engineering3D();
        }

        public RelativeStaticTargetConfig(RelativeStaticTargetConfig other) : base(other)
        {
            LeverArm = new Engineering3D(other.LeverArm);
        }

        public RelativeStaticTargetConfig(XElement element) : base(element)
        {
            LeverArm = new Engineering3D(element.Element("LeverArm"), Engineering3D.Zero);
        }

        public Engineering3D LeverArm { get; set; }

        public override XElement ToXElement(XName name)
        {
            var e = base.ToXElement(name);
            e.Add(LeverArm.ToXElement("LeverArm"));
            return e;
        }

        public bool Equals(RelativeStaticTargetConfig other)
        {
            return base.Equals(other) && LeverArm.Equals(other.LeverArm);
        }
    }
}
