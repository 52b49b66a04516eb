/*
 * Wraps status XML elements in simple objects. DeviceStatus, Alarm and Event each copy string
 * attributes in their constructor, leaving null for any that are missing. Each also defines an
 * explicit cast from XElement that calls that constructor.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.Acoustics.IO.Ranger2
{
    public class DeviceStatus
    {
        public DeviceStatus(XElement element)
        {
            this.UID = (string)element.Attribute("UID");
            this.Name = (string)element.Attribute("Name");
            this.Type = (string)element.Attribute("Type");
            this.State = (string)element.Attribute("State");
        }

        public string UID { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string State { get; set; }

        public DeviceState DeviceState
        {
            get
            {
                // Only the exact text 0 maps to NonOperational. Any other State, including 1, an
                // empty string or a missing attribute, counts as Operational.
                return this.State == "0" ? DeviceState.NonOperational : DeviceState.Operational;
            }
        }

        public static explicit operator DeviceStatus(XElement element)
        {
            return new DeviceStatus(element);
        }
    }

    public class Alarm
    {
        public Alarm(XElement element)
        {
            this.UID = (string)element.Attribute("UID");
            this.Summary = (string)element.Attribute("Summary");
            this.Severity = (string)element.Attribute("Severity");
            // Severity and State are kept as raw text, with no parsing or range check.
            this.State = (string)element.Attribute("State");
        }

        public string UID { get; set; }
        public string Summary { get; set; }
        public string Severity { get; set; }
        public string State { get; set; }

        public static explicit operator Alarm(XElement element)
        {
            return new Alarm(element);
        }
    }

    public class Event
    {
        public Event(XElement element)
        {
            // Reads only Description; any other attributes on the element are ignored.
            this.Description = (string)element.Attribute("Description");
        }

        public string Description { get; set; }
        
        public static explicit operator Event(XElement element)
        {
            return new Event(element);
        }
    }
}
