/*
 * Turns XML device descriptions into objects. Each concrete Device checks the element's Type
 * attribute, lets JobObject and Device read the shared parts, then builds its Properties from the
 * Properties child. The small holders Orientation, Offset, Parent and DeviceProperties each have a
 * Create that returns null for a missing element and a FromXElement that fills the instance. Most
 * scalar attributes are merged, keeping the current value when absent. Nested objects are rebuilt
 * on every read, so a missing child element sets its property to null.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.Acoustics.IO.Ranger2
{
    public class Orientation
    {
        /// <summary>
        /// Returns null rather than an empty Orientation when the element is missing, so readers of
        /// Orientation have to allow for null.
        /// </summary>
        public static Orientation Create(XElement element)
        {
            if (element == null)
            {
                return null;
            }
            var orientation = new Orientation();
            orientation.FromXElement(element);
            return orientation;
        }

        public double Pitch { get; set; }
        public double Roll { get; set; }
        public double Heading { get; set; }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            // Each angle is read as a nullable double. An absent attribute keeps the current
            // value, which is 0 on a new instance, and unparsable text throws FormatException.
            this.Pitch = (double?)element.Attribute("Pitch") ?? this.Pitch;
            this.Roll = (double?)element.Attribute("Roll") ?? this.Roll;
            this.Heading = (double?)element.Attribute("Heading") ?? this.Heading;
        }
    }

    public class Offset
    {
        public static Offset Create(XElement element)
        {
            if (element == null)
            {
                return null;
            }
            var offset = new Offset();
            offset.FromXElement(element);
            return offset;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            this.X = (double?)element.Attribute("X") ?? this.X;
            this.Y = (double?)element.Attribute("Y") ?? this.Y;
            this.Z = (double?)element.Attribute("Z") ?? this.Z;
        }
    }

    public class Parent
    {
        public static Parent Create(XElement element)
        {
            if (element == null)
            {
                return null;
            }
            var parent = new Parent();
            parent.FromXElement(element);
            return parent;
        }

        public string Type { get; set; }
        public string UID { get; set; }
        public Offset DistanceFromParent { get; set; }

        /// <summary>
        /// This reader has no null check, so it depends on Create having filtered out a null
        /// element. Type and UID are assigned directly and become null when their attributes are
        /// absent.
        /// </summary>
        public virtual void FromXElement(XElement element)
        {
            this.Type = (string)element.Attribute("Type");
            this.UID = (string)element.Attribute("UID");
            // A missing DistanceFromParent child sets the offset to null rather than keeping an
            // earlier one.
            this.DistanceFromParent = Acoustics.IO.Ranger2.Offset.Create(element.Element("DistanceFromParent"));
        }
    }

    public class DeviceProperties
    {
        public static DeviceProperties Create(XElement element)
        {
            if (element == null)
            {
                return null;
            }
            var props = new DeviceProperties();
            props.FromXElement(element);
            return props;
        }

        /// <summary>
        /// Virtual so that TransceiverProperties can add its own attribute after these are read.
        /// </summary>
        public virtual void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            this.DeviceType = (string)element.Attribute("DeviceType") ?? this.DeviceType;
            this.OperationalStatus = (string)element.Attribute("OperationalStatus") ?? this.OperationalStatus;
            this.Port = (string)element.Attribute("Port") ?? this.Port;
            // Orientation is replaced on every call, so a missing Orientation child clears it to
            // null even if it was set before.
            this.Orientation = Acoustics.IO.Ranger2.Orientation.Create(element.Element("Orientation"));
        }

        public string DeviceType { get; set; }
        public string OperationalStatus { get; set; }
        public string Port { get; set; }
        public Orientation Orientation { get; set; }
    }

    public class TransceiverProperties: DeviceProperties
    {
        public static TransceiverProperties CreateTransceiverProperties(XElement element)
        {
            if (element == null)
            {
                return null;
            }
            var props = new TransceiverProperties();
            props.FromXElement(element);
            return props;
        }
        /// <summary>
        /// Runs the base reader first so the shared attributes are in place, then merges TxRxMode
        /// with the same keep-if-absent rule.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            base.FromXElement(element);
            this.TxRxMode = ((string)element.Attribute("TxRxMode"))?.ToTxRxMode() ?? this.TxRxMode;
        }

        public TxRxMode TxRxMode { get; set; }
    }

    /// <summary>
    /// Base for every device type; it adds the Parent link to what JobObject reads.
    /// </summary>
    public abstract class Device : JobObject
    {
        public Parent Parent { get; set; }

        /// <summary>
        /// JobObject's reader runs first, then Parent is rebuilt, becoming null when there is no
        /// Parent child.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            base.FromXElement(element);
            this.Parent = Acoustics.IO.Ranger2.Parent.Create(element.Element("Parent"));
        }
    }

    public class Transceiver : Device
    {
        public static Transceiver CreateTransceiver(XElement element)
        {
            var transceiver = new Transceiver();
            transceiver.FromXElement(element);
            return transceiver;
        }

        public TransceiverProperties Properties { get; set; }

        public override void FromXElement(XElement element)
        {
            // Rejects any element whose Type is not exactly Transceiver, compared
            // case-sensitively, before anything is read.
            if ((string)element.Attribute("Type") != "Transceiver")
            {
                throw new InvalidResponseException(element);
            }
            base.FromXElement(element);
            this.Parent = Acoustics.IO.Ranger2.Parent.Create(element.Element("Parent"));
            // TransceiverProperties is used instead of DeviceProperties so that TxRxMode is read
            // too. A missing Properties child leaves Properties null.
            this.Properties = TransceiverProperties.CreateTransceiverProperties(element.Element("Properties"));
        }
    }

    public class GnssDevice : Device
    {
        public static GnssDevice CreateGnssDevice(XElement element)
        {
            var device = new GnssDevice();
            device.FromXElement(element);
            return device;
        }

        public DeviceProperties Properties { get; set; }

        public override void FromXElement(XElement element)
        {
            // The required Type text is GNSS in capitals; any other value throws
            // InvalidResponseException before any field changes.
            if ((string)element.Attribute("Type") != "GNSS")
            {
                throw new InvalidResponseException(element);
            }
            base.FromXElement(element);
            this.Parent = Acoustics.IO.Ranger2.Parent.Create(element.Element("Parent"));
            this.Properties = DeviceProperties.Create(element.Element("Properties"));
        }

    }

    public class HeadingDevice : Device
    {
        public static HeadingDevice CreateHeadingDevice(XElement element)
        {
            var device = new HeadingDevice();
            device.FromXElement(element);
            return device;
        }

        public DeviceProperties Properties { get; set; }

        public override void FromXElement(XElement element)
        {
            // Follows the same pattern as the other devices, with Heading as the required Type
            // value and plain DeviceProperties for the Properties child.
            if ((string)element.Attribute("Type") != "Heading")
            {
                throw new InvalidResponseException(element);
            }

            base.FromXElement(element);
            this.Parent = Acoustics.IO.Ranger2.Parent.Create(element.Element("Parent"));
            this.Properties = DeviceProperties.Create(element.Element("Properties"));
        }

    }

    public class PitchRollDevice : Device
    {
        public static PitchRollDevice CreatePitchRollDevice(XElement element)
        {
            var device = new PitchRollDevice();
            device.FromXElement(element);
            return device;
        }

        public DeviceProperties Properties { get; set; }

        public override void FromXElement(XElement element)
        {
            // PitchRoll is the required Type value. Properties is rebuilt from the Properties
            // child and is null when that child is missing.
            if ((string)element.Attribute("Type") != "PitchRoll")
            {
                throw new InvalidResponseException(element);
            }
            base.FromXElement(element);
            this.Parent = Acoustics.IO.Ranger2.Parent.Create(element.Element("Parent"));
            this.Properties = DeviceProperties.Create(element.Element("Properties"));
        }
    }
}
