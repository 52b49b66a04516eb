/*
 * XML model for one static object, the entry type listed under a WP3 Waypoint element. Identity,
 * revision, position and orientation sit beside many display settings. Ellipses nest through the
 * Ellipses and Ellipse classes down to LineStyle. Only RevisionNumber and the three position
 * values are typed numbers; everything else stays a string for the consumer to interpret.
 */
using System.Xml.Serialization;
namespace ElleVo.IO.Eiva.Wp3.Models
{
    [XmlRoot(ElementName = "STATICOBJECT")]
    public class STATICOBJECT
    {
        [XmlElement(ElementName = "NAME")]
        public string NAME { get; set; }
        [XmlElement(ElementName = "GUID")]
        public string GUID { get; set; }
        /// <summary>
        /// Typed as int, so non-integer text, including an empty element, makes deserialization
        /// fail, while an absent element leaves 0.
        /// </summary>
        [XmlElement(ElementName = "RevisionNumber")]
        public int RevisionNumber { get; set; }
        [XmlElement(ElementName = "VISIBLE")]
        public string VISIBLE { get; set; }
        [XmlElement(ElementName = "SyncVisibility")]
        public string SyncVisibility { get; set; }
        /// <summary>
        /// The element names contain a dot, which a C# identifier cannot, so the properties drop it
        /// while ElementName keeps the exact XML name.
        /// </summary>
        [XmlElement(ElementName = "Position.X")]
        public double PositionX { get; set; }
        [XmlElement(ElementName = "Position.Y")]
        public double PositionY { get; set; }
        [XmlElement(ElementName = "Position.Z")]
        public double PositionZ { get; set; }
        /// <summary>
        /// Orientation angles are read as plain strings, not numbers, so any numeric parsing or
        /// unit handling is left to the consumer.
        /// </summary>
        [XmlElement(ElementName = "HEADING")]
        public string HEADING { get; set; }
        [XmlElement(ElementName = "ROLL")]
        public string ROLL { get; set; }
        [XmlElement(ElementName = "PITCH")]
        public string PITCH { get; set; }
        [XmlElement(ElementName = "Color")]
        public string Color { get; set; }
        [XmlElement(ElementName = "LabelColor")]
        public string LabelColor { get; set; }
        [XmlElement(ElementName = "DrawTracks")]
        public string DrawTracks { get; set; }
        [XmlElement(ElementName = "TrackLength")]
        public string TrackLength { get; set; }
        [XmlElement(ElementName = "ShowName")]
        public string ShowName { get; set; }
        [XmlElement(ElementName = "ShowAxises")]
        public string ShowAxises { get; set; }
        [XmlElement(ElementName = "Object3D")]
        public string Object3D { get; set; }
        [XmlElement(ElementName = "Shadow")]
        public string Shadow { get; set; }
        [XmlElement(ElementName = "PROFILESHAPE")]
        public string PROFILESHAPE { get; set; }
        [XmlElement(ElementName = "SHAPE3D")]
        public string SHAPE3D { get; set; }
        [XmlElement(ElementName = "RingCount")]
        public string RingCount { get; set; }
        /// <summary>
        /// Stays null when the Ellipses element is absent, since nothing initialises it.
        /// </summary>
        [XmlElement(ElementName = "Ellipses")]
        public Ellipses Ellipses { get; set; }
        [XmlElement(ElementName = "ID")]
        public string ID { get; set; }
        [XmlElement(ElementName = "ZIsAltitude")]
        public string ZIsAltitude { get; set; }
    }
}
