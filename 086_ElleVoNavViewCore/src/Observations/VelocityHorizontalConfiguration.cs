/*
 * Stores horizontal velocity settings (a mounting angle, a heading correction with its sigma, and
 * a scalar ScaleCorrection) and moves them to and from XML.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Observations
{
    public class VelocityHorizontalConfiguration : IVelocityHorizontalConfiguration
    {
        public VelocityHorizontalConfiguration()
        {
            MountingAngle = Angle.Empty;
            HeadingCorrection = Angle.Empty;
            SigmaHeadingCorrection = Angle.Empty;
            // ScaleCorrection defaults to 1 here, and also in the XML constructor when the element
            // is absent.
            ScaleCorrection = 1;

        }

        public VelocityHorizontalConfiguration(XElement xElement)
        {
            HeadingCorrection = new Angle(xElement.Element("HeadingCorrection"), 0);
            MountingAngle = new Angle(xElement.Element("MountingAngle"), 0);
            ScaleCorrection = xElement.GetElementValue("ScaleCorrection", 1.0);
            // A missing SigmaHeadingCorrection element gives zero degrees, whereas the
            // parameterless constructor sets Angle.Empty.
            SigmaHeadingCorrection = xElement.GetElementValue("SigmaHeadingCorrection", Angle.FromDegrees(0));
        }

        public XElement ToXElement(XName name)
        {
            // ScaleCorrection is a plain double, so it is written as a raw XElement value rather
            // than through a ToXElement helper.
            return new XElement(name,
                HeadingCorrection.ToXElement("HeadingCorrection"),
                MountingAngle.ToXElement("MountingAngle"),
                new XElement("ScaleCorrection",ScaleCorrection),
                SigmaHeadingCorrection.ToXElement("SigmaHeadingCorrection")
                );
        }

        public Angle MountingAngle { get; set; }
        public Angle HeadingCorrection { get; set; }
        public Angle SigmaHeadingCorrection { get; set; }

        public double ScaleCorrection { get; set; }

        /// <summary>
        /// The sigma is not shown, and the scale prints to four decimals, e.g. 1.0025.
        /// </summary>
        public override string ToString()
        {
            return $"H:{HeadingCorrection.ToString("d.dd°")}, MountingAngle:{MountingAngle.ToString("d.dd°")}, ScaleX:{ScaleCorrection.ToString("0.0000")}";
        }
    }
}
