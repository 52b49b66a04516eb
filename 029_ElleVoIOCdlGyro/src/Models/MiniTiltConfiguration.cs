/*
 * Holds five flags for a MiniTilt CDL gyro configuration and saves or restores them as XML
 * elements. Instances start from fixed defaults, can be copied from another instance, and are
 * filled by FromXElement.
 */
using ElleVo.Common.Extensions;
using System.Xml.Linq;

namespace ElleVo.IO.CdlGyro.Models
{
    public class MiniTiltConfiguration : CdlGyroConfiguration
    {
        public MiniTiltConfiguration() : base()
        {
            SwapPolarity = false;
            IncludesHeading = false;
            IncludesDecimalPoints = true;
            IncludesHundredsDigit = true;
            IncludesHundredthsDigit = true;
        }

        /// <summary>
        /// Copies all five flags; other must not be null.
        /// </summary>
        public MiniTiltConfiguration(MiniTiltConfiguration other) : base()
        {
            SwapPolarity = other.SwapPolarity;
            IncludesHeading = other.IncludesHeading;
            IncludesDecimalPoints = other.IncludesDecimalPoints;
            IncludesHundredsDigit = other.IncludesHundredsDigit;
            IncludesHundredthsDigit = other.IncludesHundredthsDigit;
        }

        public bool SwapPolarity { get; set; }

        public bool IncludesHeading { get; set; }

        public bool IncludesDecimalPoints { get; set; }

        public bool IncludesHundredsDigit { get; set; }

        public bool IncludesHundredthsDigit { get; set; }

        public override XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XAttribute("Version", "1.0"));

            element.Add(new XElement("SwapPolarity", SwapPolarity));
            element.Add(new XElement("IncludesHeading", IncludesHeading));
            element.Add(new XElement("IncludesDecimalPoints", IncludesDecimalPoints));
            element.Add(new XElement("IncludesHundredsDigit", IncludesHundredsDigit));
            element.Add(new XElement("IncludesHundredthsDigit", IncludesHundredthsDigit));

            return element;
        }

        /// <summary>
        /// A null element keeps the current values, which for a new instance are the constructor
        /// defaults.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // Each missing child element reads as false, even for the three flags whose
            // constructor default is true, so a saved element without IncludesDecimalPoints turns
            // that flag off.
            SwapPolarity = element.GetElementValue("SwapPolarity", false);
            IncludesHeading = element.GetElementValue("IncludesHeading", false);
            IncludesDecimalPoints = element.GetElementValue("IncludesDecimalPoints", false);
            IncludesHundredsDigit = element.GetElementValue("IncludesHundredsDigit", false);
            IncludesHundredthsDigit = element.GetElementValue("IncludesHundredthsDigit", false);
        }
    }
}
