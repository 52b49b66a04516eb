/*
 * Holds one battery's status readings and moves them between three forms: a semicolon-separated
 * report field parsed by the string constructor, an XML element written by ToXElement, and that
 * same XML read back by Create. ToXElement and Create use the same child element names, so an
 * instance written out can be restored. The private constructor exists only for Create's object
 * initializer.
 */
using ElleVo.Common.Extensions;
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Acoustics.Models
{
    public class BatteryDetails
    {
        /// <summary>
        /// Create BatteryDetails from xml element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static BatteryDetails Create(XElement element)
        {
            // Casting a missing child element to int, double or bool throws, and the catch turns
            // that, or any unconvertible text, into a null result. Type and Capacity are cast to
            // string, so they simply become null when absent.
            if (element != null)
                try
                {
                    return new BatteryDetails
                    {
                        Number = (int)element.Element("Number"),
                        Type = (string)element.Element("Type"),
                        Voltage = (double)element.Element("Voltage"),
                        Current = (double)element.Element("Current"),
                        Capacity = (string)element.Element("Capacity"),
                        Temperature = (double)element.Element("Temperature"),
                        IsDisconnected = (bool)element.Element("Disconnected"),
                        IsCharging = (bool)element.Element("Charging")
                    };
                }
                catch { }

            return null;
        }

        private BatteryDetails() { }

        public BatteryDetails(string item)
        {
            var toks = item.Split(new char[] { ';' });
            // Type is taken by position: the second token, or "Unk" when the field has no
            // separator. Every other value is found by prefix, so those tokens may come in any
            // order.
            this.Type = toks.Count() > 1 ? toks[1] : "Unk";
            // Prefixes are tested in this else-if order and the first match wins; unknown tokens
            // are ignored and parse failures throw out of the constructor. Example:
            // "BT2;LiIon;VLT12.6;IDC0.4;T21.5;CHG" gives Number 2, Type "LiIon", Voltage 12.6,
            // Current 0.4, Temperature 21.5 and IsCharging true.
            foreach (var tok in toks)
            {
                if (tok.StartsWith("BT"))
                {
                    this.Number = int.Parse(tok.Substring(2));
                }
                else if (tok.StartsWith("VLT"))
                {
                    this.Voltage = double.Parse(tok.Substring(3), CultureInfo.InvariantCulture);
                }
                else if (tok.StartsWith("IDC"))
                {
                    this.Current = double.Parse(tok.Substring(3), CultureInfo.InvariantCulture);
                }
                else if (tok.StartsWith("CAP"))
                {
                    this.Capacity = tok.Substring(3);
                }
                else if (tok.StartsWith("T"))
                {
                    this.Temperature = double.Parse(tok.Substring(1), CultureInfo.InvariantCulture);
                }
                else if (tok.StartsWith("DIS"))
                {
                    // DIS and CHG carry no value: the token's presence alone sets the flag, and
                    // its absence leaves the flag false.
                    this.IsDisconnected = true;
                }
                else if (tok.StartsWith("CHG"))
                {
                    this.IsCharging = true;
                }
            }
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Number", Number),
                new XElement("Type", Type),
                new XElement("Voltage", Voltage),
                new XElement("Current", Current),
                new XElement("Capacity", Capacity),
                new XElement("Temperature", Temperature),
                new XElement("Disconnected", IsDisconnected),
                new XElement("Charging", IsCharging));
        }

        public int Number { get; set; }
        public string Type { get; set; }
        public double Voltage { get; set; }
        public double Current { get; set; }
        public string Capacity { get; set; }
        public double Temperature { get; set; }
        public bool IsDisconnected { get; set; }
        public bool IsCharging { get; set; }
    }
}
