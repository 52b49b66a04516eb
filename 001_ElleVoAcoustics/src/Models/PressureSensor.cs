/*
 * Holds a pressure sensor's type, full-scale pressure and accuracy, parsed from a report parameter
 * field or read from XML. Max is built as a Pressure in decibars when parsed or read. ToXElement
 * converts it to decibars before writing, so Create can read the number back as decibars.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Acoustics.Models
{
    public class PressureSensor
    {
        /// <summary>
        /// Create PressureSensor from xml element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static PressureSensor Create(XElement element)
        {
            // Type may be missing and then stays null, but Max and Accuracy must be present and
            // numeric or the catch returns null.
            if (element != null)
                try
                {
                    return new PressureSensor
                    {
                        Type = (string)element.Element("Type"),
                        Max = new Pressure((double)element.Element("Max"), PressureUnit.DBAR),
                        Accuracy = (double)element.Element("Accuracy")
                    };
                }
                catch { }

            return null;
        }

        private PressureSensor() { }

        /// <summary>
        /// Create Pressure sensor from report parameter field
        /// </summary>
        /// <param name="item"></param>
        public PressureSensor(string item)
        {
            var toks = item.Substring(2).Split(new char[] { ';' });
            this.Max = new Pressure(double.Parse(toks[0], CultureInfo.InvariantCulture), PressureUnit.DBAR);
            if (toks.Count() > 1)
            {
                // The second token is either a type name (only "DQZ" or "SG") or an accuracy
                // token; a third token is read only as accuracy. Example: "PS700;DQZ;AC0.01" gives
                // Max 700 dbar, Type "DQZ" and Accuracy 0.01, while "PS700;AC0.01" leaves Type
                // null.
                if (toks[1] == "DQZ" || toks[1] == "SG")
                {
                    this.Type = toks[1];
                }
                else if (toks[1].Contains("AC"))
                {
                    this.Accuracy = double.Parse(toks[1].Substring(2), CultureInfo.InvariantCulture);
                }
                if ((toks.Count() > 2) && toks[2].Contains("AC"))
                {
                    this.Accuracy = double.Parse(toks[2].Substring(2), CultureInfo.InvariantCulture);
                }
            }
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Type", Type),
                new XElement("Max", Max.ToUnitType(PressureUnit.DBAR).Value),
                new XElement("Accuracy", Accuracy));
        }

        public string Type { get; set; }
        public Pressure Max { get; set; } //Dbar
        public double Accuracy { get; set; } //Dbar
    }
}
