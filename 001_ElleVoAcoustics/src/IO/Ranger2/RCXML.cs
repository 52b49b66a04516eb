/*
 * Names the elements and attributes of the RemoteControl XML protocol and provides extension
 * methods for classifying and reading its messages. A received root is identified by its child
 * element: SynchStatus marks a response, AsynchStatus marks an asynchronous message, and Errors
 * holds error entries. Every helper accepts a null element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Acoustics.IO.Ranger2
{
    public static class RCXML
    {
        /// <summary>
        /// Static initializers run in textual order, so these attributes exist before the
        /// RemoteControl elements below take them. Each one then has that element as its parent, so
        /// adding it to any other element adds a copy, under LINQ to XML rules.
        /// </summary>
        public static XAttribute Version1_0 = new XAttribute(ProtocolVersion, "1.0");
        public static XAttribute Version1_1 = new XAttribute(ProtocolVersion, "1.1");
        public static XAttribute Version1_2 = new XAttribute(ProtocolVersion, "1.2");
        public static XAttribute Version1_3 = new XAttribute(ProtocolVersion, "1.3");

        public static XElement RemoteControlv1_0 = new XElement(RemoteControl, Version1_0);
        public static XElement RemoteControlv1_1 = new XElement(RemoteControl, Version1_1);
        public static XElement RemoteControlv1_2 = new XElement(RemoteControl, Version1_2);
        public static XElement RemoteControlv1_3 = new XElement(RemoteControl, Version1_3);


        public const string ProtocolVersion = "ProtocolVersion";
        public const string RemoteControl = "RemoteControl";
        public const string Remove = "Remove";
        public const string Job = "Job";


        public const string Environmental = "Environmental";
        public const string Objects = "Objects";
        public const string Object = "Object";
        public const string Type = "Type";
        public const string Beacon = "Beacon";
        public const string UID = "UID";
        public const string Name = "Name";
        public const string SynchStatus = "SynchStatus";
        public const string AsynchStatus = "AsynchStatus";
        public const string GridPositions = "GridPositions";
        public const string GeographicPositions = "GeographicPositions";
        public const string Position = "Position";
        public const string AlarmsStatus = "AlarmsStatus";
        public const string Alarm = "Alarm";
        public const string EventsStatus = "EventsStatus";
        public const string Event = "Event";
        public const string DeviceStatus = "DeviceStatus";
        public const string Device = "Device";
        public const string Errors = "Errors";
        public const string Error = "Error";

        /// <summary>
        /// Builds a new tree on every get, so a caller can change or send the result without
        /// touching shared state. The tree is a version 1.1 root holding a Remove element with
        /// empty Job and Objects children.
        /// </summary>
        public static XElement RemoveCommand
        {
            get
            {
                XElement rc =
                    new XElement(RemoteControl,
                        Version1_1,
                        new XElement(Remove,
                            new XElement(RCXML.Job),
                            new XElement(Objects)));
                return rc;
            }
        }

        /// <summary>
        /// A null element, or one without a SynchStatus child, gives false.
        /// </summary>
        public static bool IsResponse(this XElement element)
        {
            return element?.Element(SynchStatus) != null;
        }

        /// <summary>
        /// Returns null, not an empty sequence, when the element or its SynchStatus child is
        /// missing, so callers must check before enumerating.
        /// </summary>
        public static IEnumerable<XElement> GetResponseElements(this XElement element)
        {
            return element?.Element(SynchStatus)?.Elements();
        }

        /// <summary>
        /// Reads the Object children of a direct Objects child; the result is also null when either
        /// element is missing.
        /// </summary>
        public static IEnumerable<XElement> GetResponseObjects(this XElement element)
        {
            return element?.Element(Objects)?.Elements(Object);
        }

        public static bool IsAsyncMessage(this XElement element)
        {
            return element?.Element(AsynchStatus) != null;
        }

        public static IEnumerable<XElement> GetAsyncElements(this XElement element)
        {
            return element?.Element(AsynchStatus)?.Elements();
        }

        /// <summary>
        /// True when Errors has any child element, even one not named Error. GetErrors can
        /// therefore return an empty list when this is true.
        /// </summary>
        public static bool HasErrors(this XElement element)
        {
            return element?.Element(Errors)?.HasElements == true;
        }

        public static IList<XElement> GetErrors(this XElement element)
        {
            // Never null: a missing element or a missing Errors child yields a new empty list.
            return element?.Element(Errors)?.Elements(Error).ToList() ?? (IList<XElement>) new List<XElement>();
        }
    }
}
