namespace ElleVo.Acoustics.Models
{
    using System;
    using System.Xml.Linq;
    using ElleVo.Common.Extensions;
    using ElleVo.Common.Time;

    /// <summary>
    /// The status of the transceiver.
    /// </summary>
    public class FixedStatus
    {
        /// <summary>
        /// Creates the fixed status from the XML element.
        /// </summary>
        /// <param name="element">The XML element.</param>
        /// <returns>The fixed status, or null.</returns>
        public static FixedStatus Create(XElement element)
        {
            // A missing element gives null rather than an exception, so callers can pass an
            // optional child straight in.
            if (element == null)
            {
                return null;
            }

            // Any malformed child or value is swallowed here and reported as null, so a caller
            // cannot tell a bad element from an absent one.
            try
            {
                return new FixedStatus(element);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Creates the specified options.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <returns>A fixed status.</returns>
        public static FixedStatus CreateForOptions(FixedStatusSensors options)
        {
            // The timestamp is taken from TimeController rather than the system clock, so tests or
            // replay that control that clock see the same time here.
            var data = new FixedStatus(TimeController.UtcNow);

            // Each sensor is built from a fixed sample reply string; a flag that is not set leaves
            // the matching property null, which ToXElement then omits.
            if (options.HasFlag(FixedStatusSensors.Gyro))
            {
                data.Gyro = new Gyro("HRP,INT");
            }
            else
            {
                data.Gyro = null;
            }

            if (options.HasFlag(FixedStatusSensors.Inc))
            {
                data.Inclinometer = new Inclinometer("INC-90.00;+90.0;AC0.01");
            }
            else
            {
                data.Inclinometer = null;
            }

            if (options.HasFlag(FixedStatusSensors.Pressure))
            {
                data.PressureSensor = new PressureSensor("PR30000;DQZ;AC0.010");
            }
            else
            {
                data.PressureSensor = null;
            }

            if (options.HasFlag(FixedStatusSensors.SoundVelocity))
            {
                data.SoundVelocimeter = new SoundVelocimeter("SV1400;1600;AC0.001");
            }
            else
            {
                data.SoundVelocimeter = null;
            }

            if (options.HasFlag(FixedStatusSensors.Temperature))
            {
                data.TemperatureSensor = new TemperatureSensor("T-5;40;AC0.10");
            }
            else
            {
                data.TemperatureSensor = null;
            }

            return data;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedStatus"/> class.
        /// </summary>
        /// <param name="utcTimeStamp">The UTC time stamp.</param>
        public FixedStatus(DateTime utcTimeStamp)
        {
            this.UtcTimeStamp = utcTimeStamp;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedStatus"/> class.
        /// </summary>
        /// <param name="element">The XML element.</param>
        private FixedStatus(XElement element)
        {
            // The explicit DateTime conversion throws if UtcTimeStamp is missing or malformed, and
            // Create turns that into a null result.
            this.UtcTimeStamp = (DateTime)element.Element(XName.Get("UtcTimeStamp"));
            // The string casts give null for a missing element instead of throwing, so these
            // values are optional in the XML.
            this.UID = (string)element.Element(XName.Get("UID"));
            this.FunctionLevel = element.GetElementValue<FunctionLevel>(XName.Get("FunctionLevel"));
            this.FirmwareVersion = (string)element.Element(XName.Get("FirmwareVersion"));
            this.ProtocolVersion = (string)element.Element(XName.Get("ProtocolVersion"));
            // Each child Create is handed null when its element is absent, and the property is
            // then left null.
            this.Transducer = Transducer.Create(element.Element(XName.Get("Transducer")));
            this.TemperatureSensor = TemperatureSensor.Create(element.Element(XName.Get("TemperatureSensor")));
            this.PressureSensor = PressureSensor.Create(element.Element(XName.Get("PressureSensor")));
            this.Inclinometer = Inclinometer.Create(element.Element(XName.Get("Inclinometer")));
            this.SoundVelocimeter = SoundVelocimeter.Create(element.Element(XName.Get("SoundVelocimeter")));
            this.Gyro = Gyro.Create(element.Element(XName.Get("Gyro")));
        }

        /// <summary>
        /// Creates an XML element.
        /// </summary>
        /// <param name="name">The XML name.</param>
        /// <returns>The XML element.</returns>
        public XElement ToXElement(XName name)
        {
            // The scalar values are always written, even when null; the sensor children are
            // written only when present, matching what the reading constructor accepts.
            var element = new XElement(
                name,
                new XElement(XName.Get("UtcTimeStamp"), this.UtcTimeStamp),
                new XElement(XName.Get("UID"), this.UID),
                new XElement(XName.Get("FunctionLevel"), this.FunctionLevel),
                new XElement(XName.Get("FirmwareVersion"), this.FirmwareVersion),
                new XElement(XName.Get("ProtocolVersion"), this.ProtocolVersion));

            if (this.Transducer != null)
            {
                element.Add(this.Transducer.ToXElement(XName.Get("Transducer")));
            }

            if (this.TemperatureSensor != null)
            {
                element.Add(this.TemperatureSensor.ToXElement(XName.Get("TemperatureSensor")));
            }

            if (this.PressureSensor != null)
            {
                element.Add(this.PressureSensor.ToXElement(XName.Get("PressureSensor")));
            }

            if (this.Inclinometer != null)
            {
                element.Add(this.Inclinometer.ToXElement(XName.Get("Inclinometer")));
            }

            if (this.SoundVelocimeter != null)
            {
                element.Add(this.SoundVelocimeter.ToXElement(XName.Get("SoundVelocimeter")));
            }

            if (this.Gyro != null)
            {
                element.Add(this.Gyro.ToXElement(XName.Get("Gyro")));
            }

            return element;
        }
        
        /// <summary>
        /// Gets the UTC time stamp.
        /// </summary>
        /// <value>The UTC time stamp.</value>
        public DateTime UtcTimeStamp { get; private set; }

        /// <summary>
        /// Gets or sets the UID.
        /// </summary>
        /// <value>The UID.</value>
        public string UID { get; set; }

        /// <summary>
        /// Gets or sets the function level.
        /// </summary>
        /// <value>The function level.</value>
        public FunctionLevel FunctionLevel { get; set; }

        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        /// <value>The firmware version.</value>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the protocol version.
        /// </summary>
        /// <value>The protocol version.</value>
        public string ProtocolVersion { get; set; }
        /// <summary>
        /// Gets or sets the transducer.
        /// </summary>
        /// <value>The transducer.</value>
        public Transducer Transducer { get; set; }
        
        /// <summary>
        /// Gets or sets the temperature sensor.
        /// </summary>
        /// <value>The temperature sensor.</value>
        public TemperatureSensor TemperatureSensor { get; set; }

        /// <summary>
        /// Gets or sets the pressure sensor.
        /// </summary>
        /// <value>The pressure sensor.</value>
        public PressureSensor PressureSensor { get; set; }
        /// <summary>
        /// Gets or sets the inclinometer.
        /// </summary>
        /// <value>The inclinometer.</value>
        public Inclinometer Inclinometer { get; set; }
        /// <summary>
        /// Gets or sets the gyro.
        /// </summary>
        /// <value>The gyro.</value>
        public Gyro Gyro { get; set; }        
        /// <summary>
        /// Gets or sets the sound velocimeter.
        /// </summary>
        /// <value>The sound velocimeter.</value>
        public SoundVelocimeter SoundVelocimeter { get; set; }
    }
}
