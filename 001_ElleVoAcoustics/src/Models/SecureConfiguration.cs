/*
 * Holds a timestamped set of device settings plus battery details and converts it to and from XML.
 * Create is the tolerant entry point: it returns null for a missing element or for any element the
 * private parsing constructor cannot read. ToXElement writes the same element names that
 * constructor reads. WakeupTone and BatteryOverride are carried by the copy constructor but are
 * neither written to nor read from XML, so they come back as 0 and false after a round trip.
 */
namespace ElleVo.Acoustics.Models
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;

    public class SecureConfiguration
    {
        /// <summary>
        /// Any exception while parsing, such as a missing UtcTimeStamp or bool element whose
        /// explicit cast rejects null, is swallowed into a null result.
        /// </summary>
        public static SecureConfiguration Create(XElement element)
        {
            if (element != null)
            {
                try
                {
                    return new SecureConfiguration(element);
                }
                catch
                {
                }
            }
            return null;
        }

        public SecureConfiguration(DateTime utcTimeStamp)
        {
            this.UtcTimeStamp = utcTimeStamp;
            this.BatteryDetails = new List<BatteryDetails>();
        }

        /// <summary>
        /// BatteryDetails is shared by reference with other, so changes to the list show in both
        /// objects.
        /// </summary>
        public SecureConfiguration(SecureConfiguration other)
        {
            this.UtcTimeStamp = other.UtcTimeStamp;
            this.WakeupTone = other.WakeupTone;
            this.UID = other.UID;
            this.StoreToEEProm = other.StoreToEEProm;
            this.NewAddress = other.NewAddress;
            this.IsLocked = other.IsLocked;
            this.HPR = other.HPR;
            this.CassiusMode = other.CassiusMode;
            this.BatteryOverride = other.BatteryOverride;
            this.BatteryDetails = other.BatteryDetails;
        }

        private SecureConfiguration(XElement element)
        {
            // The DateTime and bool casts throw when the element is absent, while the string casts
            // below give null.
            this.UtcTimeStamp = (DateTime)element.Element("UtcTimeStamp");
            this.UID = (string)element.Element("UID");
            this.NewAddress = (string)element.Element("NewAddress");
            this.HPR = (string)element.Element("HPR");
            this.BatteryDetails = new List<BatteryDetails>();
            foreach (var b in element.Elements("BatteryDetails"))
                this.BatteryDetails.Add(Models.BatteryDetails.Create(b));
            this.CassiusMode = (bool)element.Element("CassiusMode");
            this.IsLocked = (bool)element.Element("IsLocked");
            this.StoreToEEProm = (bool)element.Element("StoreToEEProm");
        }

        public XElement ToXElement(XName name)
        {
            // A null string property produces an empty element, which reads back as an empty
            // string rather than null.
            var el = new XElement(name,
                             new XElement("UtcTimeStamp", this.UtcTimeStamp),
                             new XElement("UID", this.UID),
                             new XElement("NewAddress", this.NewAddress),
                             new XElement("HPR", this.HPR),
                             new XElement("CassiusMode", this.CassiusMode),
                             new XElement("IsLocked", this.IsLocked),
                             new XElement("StoreToEEProm", this.StoreToEEProm));
            foreach (var b in this.BatteryDetails)
                el.Add(b.ToXElement("BatteryDetails"));
            return el;
        }

        public DateTime UtcTimeStamp { get; private set; }

        public string UID { get; set; }

        public int WakeupTone { get; set; }

        public string NewAddress { get; set; }

        public string HPR { get; set; }

        public IList<Models.BatteryDetails> BatteryDetails { get; set; }

        public bool BatteryOverride { get; set; }

        public bool CassiusMode { get; set; }

        public bool IsLocked { get; set; }

        public bool StoreToEEProm { get; set; }

        /// <summary>
        /// Compares only HPR and throws on a null other. It does not override object.Equals, so
        /// collections that use default equality still compare references.
        /// </summary>
        public bool Equals(SecureConfiguration other)
        {
            return this.HPR == other.HPR;
        }
    }
}
