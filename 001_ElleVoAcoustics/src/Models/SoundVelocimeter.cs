/*
 * Holds a sound velocimeter's measuring range and accuracy as Speed values, parsed from a report
 * parameter field or read from XML. ToXElement writes them in metres per second under the element
 * names Create reads back.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System;
using System.Globalization;
using System.Xml.Linq;

namespace ElleVo.Acoustics.Models
{
    public class SoundVelocimeter
    {
        public static SoundVelocimeter Create(XElement element)
        {
            // Each of the three elements must be present and numeric; otherwise the cast throws
            // and the catch returns null.
            if (element != null)
                try
                {
                    return new SoundVelocimeter
                    {
                        Min = Speed.FromMetersPerSecond((double)element.Element("Min")),
                        Max = Speed.FromMetersPerSecond((double)element.Element("Max")),
                        Accuracy = Speed.FromMetersPerSecond((double)element.Element("Accuracy"))
                    };
                }
                catch { }

            return null;
        }

        private SoundVelocimeter() { }

        /// <summary>
        /// Create SoundVelocimeter from report parameter field
        /// </summary>
        /// <param name="item"></param>
        public SoundVelocimeter(string item)
        {
            // SV-1400;1600;ACC-0.25
            var toks = item.Substring(2).Split(new char[] { ';' });
            // After two characters are cut from the field, tokens 0 and 1 are min and max, and
            // token 2 loses three more characters before being parsed as accuracy, all in metres
            // per second. Fewer than three tokens throws.
            this.Min = Speed.FromMetersPerSecond(double.Parse(toks[0], CultureInfo.InvariantCulture));
            this.Max = Speed.FromMetersPerSecond(double.Parse(toks[1], CultureInfo.InvariantCulture));
            this.Accuracy = Speed.FromMetersPerSecond(double.Parse(toks[2].Substring(3), CultureInfo.InvariantCulture));
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Min", Min.MetresPerSecond),
                new XElement("Max", Max.MetresPerSecond),
                new XElement("Accuracy", Accuracy.MetresPerSecond));
        }

        public Speed Min { get; set; }
        public Speed Max { get; set; }
        public Speed Accuracy { get; set; }
    }
}
