/*
 * Records the settings of one port, either decoded from a semicolon-separated parameter field or
 * restored from XML. The public constructor decodes components prefixed P, BR, CF and R. Create
 * wraps the private XML constructor and returns null on any failure, and ToXElement writes the
 * child elements that constructor reads.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Acoustics.Models
{
    public class PortStatus
    {
        public static PortStatus Create(XElement element)
        {
            if (element == null)
            {
                return null;
            }
            try
            {
                return new PortStatus(element);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// For a field such as P2;BR9600;CF1;RS485, this sets PortNumber 2, BaudRate 9600,
        /// Configuration 1 and IsRS485. Empty or unknown components are skipped, but a non-numeric
        /// suffix after P, BR or CF makes int.Parse throw out of this constructor.
        /// </summary>
        public PortStatus(DateTime utcTimeStamp, Parameter parameter, string address)
        {
            UtcTimeStamp = utcTimeStamp;
            Address = address;

            var components = parameter.Field.Split(';');

            foreach (var component in components)
            {
                if (component.StartsWith("P"))
                {
                    PortNumber = int.Parse(component.Substring(1));
                }
                else if (component.StartsWith("BR"))
                {
                    BaudRate = int.Parse(component.Substring(2));
                }
                else if (component.StartsWith("CF"))
                {
                    Configuration = int.Parse(component.Substring(2));
                }
                else if (component.StartsWith("R"))
                {
                    // An R component sets at most one flag: 232 is tested first, and a component
                    // containing neither number leaves both flags false.
                    if (component.Contains("232"))
                    {
                        IsRS232 = true;
                    }
                    else if (component.Contains("485"))
                    {
                        IsRS485 = true;
                    }
                }
            }
        }

        private PortStatus(XElement element)
        {
            UtcTimeStamp = (DateTime)element.Element(nameof(UtcTimeStamp));
            // Reading .Value directly throws when Address is missing, and Create turns that into
            // null.
            Address = element.Element(nameof(Address)).Value;

            PortNumber = XLinq.GetElementValue<int>(element, nameof(PortNumber));
            BaudRate = XLinq.GetElementValue<int>(element, nameof(BaudRate));
            Configuration = XLinq.GetElementValue<int>(element, nameof(Configuration));
            IsRS232 = XLinq.GetElementValue<bool>(element, nameof(IsRS232));
            IsRS485 = XLinq.GetElementValue<bool>(element, nameof(IsRS485));
        }
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement(nameof(UtcTimeStamp), UtcTimeStamp),
                new XElement(nameof(Address), Address),
                new XElement(nameof(PortNumber), PortNumber),
                new XElement(nameof(BaudRate), BaudRate),
                new XElement(nameof(Configuration), Configuration),
                new XElement(nameof(IsRS232), IsRS232),
                new XElement(nameof(IsRS485), IsRS485));
        }

        public DateTime UtcTimeStamp { get; private set; }
        public string Address { get; private set; }
        public int PortNumber { get; private set; }
        public int BaudRate { get; private set; }
        public int Configuration { get; private set; }
        public bool IsRS232 { get; private set; }
        public bool IsRS485 { get; private set; }
    }
}
