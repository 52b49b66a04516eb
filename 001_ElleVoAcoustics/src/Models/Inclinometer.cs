/*
 * Holds an inclinometer's angular range and accuracy, parsed from a report parameter field or read
 * from XML. ToXElement writes them back in decimal degrees under the same element names Create
 * reads.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System;
using System.Globalization;
using System.Xml.Linq;

namespace ElleVo.Acoustics.Models
{
    public class Inclinometer
    {
        /// <summary>
        /// Create Inclinometer from xml element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Inclinometer Create(XElement element)
        {
            // All three elements are required: a missing or non-numeric one throws in the double
            // cast, and the catch returns null.
            if (element != null)
                try
                {
                    return new Inclinometer
                    {
                        Min = Angle.FromDegrees((double)element.Element("Min")),
                        Max = Angle.FromDegrees((double)element.Element("Max")),
                        Accuracy = Angle.FromDegrees((double)element.Element("Accuracy"))
                    };
                }
                catch { }

            return null;
        }

        private Inclinometer() { }

        /// <summary>
        /// Create inclinometer from report parameter field
        /// </summary>
        /// <param name="item"></param>
        public Inclinometer(string item)
        {
            // INC-15.0;15.0;ACC-0.2
            var toks = item.Substring(3).Split(new char[] { ';' });
            // Three characters are cut from the whole field and three more from the accuracy token
            // before parsing. Fewer than three tokens, or non-numeric text, throws out of the
            // constructor.
            this.Min = Angle.FromDegrees(double.Parse(toks[0], CultureInfo.InvariantCulture));
            this.Max = Angle.FromDegrees(double.Parse(toks[1], CultureInfo.InvariantCulture));
            this.Accuracy = Angle.FromDegrees(double.Parse(toks[2].Substring(3), CultureInfo.InvariantCulture));
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Min", Min.DecimalDegrees),
                new XElement("Max", Max.DecimalDegrees),
                new XElement("Accuracy", Accuracy.DecimalDegrees));
        }

        public Angle Min { get; set; }
        public Angle Max { get; set; }
        public Angle Accuracy { get; set; }
    }
}
