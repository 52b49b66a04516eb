/*
 * Holds a temperature sensor's range and accuracy as plain doubles, parsed from a report parameter
 * field or read from XML. ToXElement writes the same three elements that Create reads.
 */
using ElleVo.Common.Extensions;
using System;
using System.Globalization;
using System.Xml.Linq;

namespace ElleVo.Acoustics.Models
{
    public class TemperatureSensor
    {
        /// <summary>
        /// Create TemperatureSensor from xml element.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static TemperatureSensor Create(XElement element)
        {
            // Min, Max and Accuracy are all required; a missing or non-numeric element makes the
            // catch return null.
            if (element != null)
                try
                {
                    return new TemperatureSensor
                    {
                        Min = (double)element.Element("Min"),
                        Max = (double)element.Element("Max"),
                        Accuracy = (double)element.Element("Accuracy")
                    };
                }
                catch { }

            return null;
        }

        private TemperatureSensor() { }

        /// <summary>
        /// Create Temperature Sensor from report parameter string
        /// </summary>
        /// <param name="item"></param>
        public TemperatureSensor(string item)
        {
            // One leading character is cut, then the tokens are min;max;accuracy, with three more
            // characters cut from the accuracy token. Example: "T-2;35;ACC0.1" gives Min -2, Max
            // 35 and Accuracy 0.1.
            var toks = item.Substring(1).Split(new char[] { ';' });
            this.Min = double.Parse(toks[0], CultureInfo.InvariantCulture);
            this.Max = double.Parse(toks[1], CultureInfo.InvariantCulture);
            this.Accuracy = double.Parse(toks[2].Substring(3), CultureInfo.InvariantCulture);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Min", Min),
                new XElement("Max", Max),
                new XElement("Accuracy", Accuracy));
        }

        public double Min { get; set; } //degC
        public double Max { get; set; } //degC
        public double Accuracy { get; set; } //degC
    }
}
