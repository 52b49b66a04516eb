/*
 * Stores a heading correction and its sigma, both Angle.Empty by default, and loads them from and
 * saves them to XML under the HeadingCorrection and SigmaHeadingCorrection child names.
 */
using System.Xml.Linq;

using ElleVo.Common;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public class HeadingConfiguration : IObservationConfiguration
    {
        public HeadingConfiguration()
        {
            HeadingCorrection = Angle.Empty;
            SigmaHeadingCorrection = Angle.Empty;
        }

        /// <summary>
        /// Both angles are built with 0 as the Angle constructor's second argument, the same
        /// pattern VelocityHorizontalConfiguration uses for its heading and mounting angles.
        /// </summary>
        public HeadingConfiguration(XElement xElement)
        {
            HeadingCorrection = new Angle(xElement.Element("HeadingCorrection"), 0);
            SigmaHeadingCorrection = new Angle(xElement.Element("SigmaHeadingCorrection"), 0);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                HeadingCorrection.ToXElement("HeadingCorrection"),
                SigmaHeadingCorrection.ToXElement("SigmaHeadingCorrection"));
        }

        public Angle HeadingCorrection { get; set; }
        public Angle SigmaHeadingCorrection { get; set; }

        public override string ToString()
        {
            return $"H:{HeadingCorrection.ToString("d.dd°")} +-{SigmaHeadingCorrection.ToString("d.dd°")}";
        }
    }
}
