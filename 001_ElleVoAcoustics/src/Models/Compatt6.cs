using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Acoustics.Interfaces;
using ElleVo.Acoustics.IO.G6Transceiver;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;

namespace ElleVo.Acoustics.Models
{
    /// <summary>
    /// Compatt 6 transponder, reached through a 6G transceiver. It keeps the status that the
    /// beacon last reported (fixed, volatile, configuration, secure configuration, acoustic link)
    /// and saves it with the beacon.
    /// </summary>
    public class Compatt6 : Beacon
    {
        public const string TypeName = "Compatt 6";

        private static readonly Lazy<IList<string>> addressOptions = new Lazy<IList<string>>(
            () => Enumerable.Range(100, 6314 - 100 + 1).Select(x => x.ToString("D4")).ToList());

        private IG6TransceiverControl transceiver;
        private Guid? transceiverId;

        public Compatt6()
            : this(Guid.NewGuid())
        {
        }

        public Compatt6(Guid id)
            : base(id)
        {
            Address = AddressOptions.First();
            WakeUpTone = WakeUpTone.W1;
            TelmetryScheme = TelmetryScheme.bps900;

            UsblSensor = new Compatt6UsblCode(this);
            PitchRollSensor = new Compatt6PitchRollSensor(this);
        }

        #region Static options

        /// <summary>
        /// Four-digit addresses, "0100" to "6314" (the Compatt address range of Compatt 5).
        /// </summary>
        public static IList<string> AddressOptions => addressOptions.Value;

        /// <summary>
        /// The linear gains that the power and gain table uses.
        /// </summary>
        public static IEnumerable<int> LinearGainOptions => new[] { 0, 6, 14, 20, 26, 34 };

        /// <summary>
        /// Blocking periods in milliseconds.
        /// </summary>
        public static IEnumerable<double> BlockingOptions => Enumerable.Range(0, 21).Select(x => x * 100.0);

        /// <summary>
        /// Receiver wait times in milliseconds, in the 400 ms steps of the power and gain table.
        /// </summary>
        public static IEnumerable<double> ReceiverWaitOptions => Enumerable.Range(1, 25).Select(x => x * 400.0);

        /// <summary>
        /// Transmitter wait times in milliseconds.
        /// </summary>
        public static IEnumerable<double> TransmitterWaitOptions => Enumerable.Range(0, 21).Select(x => x * 100.0);

        /// <summary>
        /// Turnaround times in milliseconds, in 10 ms steps (320 ms is the 6G default).
        /// </summary>
        public static IEnumerable<double> TurnAroundTimeOptions => Enumerable.Range(0, 101).Select(x => x * 10.0);

        /// <summary>
        /// The HPR 400 channels, the "B" channels of an HPR beacon.
        /// </summary>
        public static IEnumerable<string> HPR400Channels => HprBeacon.Channels.Value.Where(c => c.StartsWith("B"));

        #endregion

        public override string DisplayTypeName => TypeName;

        public virtual RangerTransponderType RangerTransponderType => RangerTransponderType.Compatt6;

        public WakeUpTone WakeUpTone { get; set; }

        public TelmetryScheme TelmetryScheme { get; set; }

        /// <summary>
        /// Addresses of 5000 and above are Wideband 2+ beacons, the others Wideband 2 (the same split
        /// as the common interrogation signals offered for the address).
        /// </summary>
        public WidebandVersion WidebandVersion
        {
            get
            {
                if (!int.TryParse(Address, out int address))
                    return WidebandVersion.Unknown;

                return address >= 5000 ? WidebandVersion.WideBand2Plus : WidebandVersion.WideBand2;
            }
        }

        /// <summary>
        /// The transceiver that talks to this beacon; a saved one is looked up by its id on first use.
        /// </summary>
        public IG6TransceiverControl Transceiver
        {
            get
            {
                if (transceiver == null && transceiverId.HasValue)
                {
                    transceiver = ControlServiceLocator.Instance.GetServices<IG6TransceiverControl>()
                        .FirstOrDefault(t => t.Id == transceiverId.Value);
                }

                return transceiver;
            }
            set
            {
                transceiver = value;
                transceiverId = value?.Id;
            }
        }

        public FixedStatus FixedStatus { get; set; }
        public bool HasFixedStatus => FixedStatus != null;

        public VolatileStatus VolatileStatus { get; set; }
        public bool HasVolatileStatus => VolatileStatus != null;

        public ConfigurationStatus6G ConfigurationStatus { get; set; }
        public bool HasConfigurationStatus => ConfigurationStatus != null;

        public SecureConfiguration SecureConfiguration { get; set; }
        public bool HasSecureConfiguration => SecureConfiguration != null;

        public AcousticLinkData AcousticLinkData { get; set; }
        public bool HasAcousticLinkData => AcousticLinkData != null;

        public bool HasGyro => FixedStatus?.Gyro != null;
        public bool HasInclinometer => FixedStatus?.Inclinometer != null;
        public bool HasPressureSensor => FixedStatus?.PressureSensor != null;
        public bool HasSoundVelocimeter => FixedStatus?.SoundVelocimeter != null;
        public bool HasTemperatureSensor => FixedStatus?.TemperatureSensor != null;

        /// <summary>
        /// Sets the sensors that the beacon is fitted with, where no fixed status has said so: the
        /// fixed status is replaced by one holding exactly these sensors, keeping any transducer,
        /// identity and versions already known.
        /// </summary>
        public void SetOptions(FixedStatusSensors options)
        {
            var status = FixedStatus.CreateForOptions(options);

            if (FixedStatus != null)
            {
                status.UID = FixedStatus.UID;
                status.FunctionLevel = FixedStatus.FunctionLevel;
                status.FirmwareVersion = FixedStatus.FirmwareVersion;
                status.ProtocolVersion = FixedStatus.ProtocolVersion;
                status.Transducer = FixedStatus.Transducer;
            }

            FixedStatus = status;
        }

        /// <summary>
        /// The Type attribute written on save; BeaconFactory creates the beacon from it.
        /// </summary>
        protected virtual string GetSerializationTypeName()
        {
            return TypeName;
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);

            element.Add(
                new XAttribute("Type", GetSerializationTypeName()),
                new XAttribute("Version", "1.0"),
                new XElement("Address", Address),
                new XElement("WakeUpTone", WakeUpTone),
                new XElement("TelmetryScheme", TelmetryScheme));

            if (transceiverId.HasValue)
                element.Add(new XElement("Transceiver", transceiverId.Value));

            if (FixedStatus != null)
                element.Add(FixedStatus.ToXElement("FixedStatus"));

            if (VolatileStatus != null)
                element.Add(VolatileStatus.ToXElement("VolatileStatus"));

            if (ConfigurationStatus != null)
                element.Add(ConfigurationStatus.ToXElement("ConfigurationStatus"));

            if (SecureConfiguration != null)
                element.Add(SecureConfiguration.ToXElement("SecureConfiguration"));

            if (AcousticLinkData != null)
                element.Add(AcousticLinkData.ToXElement("AcousticLinkData"));

            return element;
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;

            base.FromXElement(element);

            // Missing elements keep the current values.
            Address = (string)element.Element("Address") ?? Address;
            WakeUpTone = element.GetElementValue("WakeUpTone", WakeUpTone);
            TelmetryScheme = element.GetElementValue("TelmetryScheme", TelmetryScheme);
            transceiverId = (Guid?)element.Element("Transceiver") ?? transceiverId;

            FixedStatus = FixedStatus.Create(element.Element("FixedStatus")) ?? FixedStatus;
            VolatileStatus = VolatileStatus.Create(element.Element("VolatileStatus")) ?? VolatileStatus;
            ConfigurationStatus = ConfigurationStatus6G.Create(element.Element("ConfigurationStatus")) ?? ConfigurationStatus;
            SecureConfiguration = SecureConfiguration.Create(element.Element("SecureConfiguration")) ?? SecureConfiguration;
            AcousticLinkData = AcousticLinkData.Create(element.Element("AcousticLinkData")) ?? AcousticLinkData;
        }
    }
}
