/*
 * Reads newline-delimited ASCII lines from a serial channel, checks them NMEA-style, and passes
 * the split fields to a decode strategy that turns them into published observations. IxseaOctans
 * owns the IoStrategy and one IxseaOctansDecodeStrategy, and the constructor installs the "OCTANS
 * STD 1" strategy. Each received line is trimmed, rejected if it has invalid bytes or a
 * present-but-wrong checksum, then split on ',' and '*' and handed to the strategy's Decode. The
 * Std1 strategy starts a new OctansDataSentence on each line matching NmeaHdt and feeds that line
 * and the following ones into it. Once the sentence reports its cycle completed, the strategy
 * publishes whatever observations it yields. Settings round-trip through XML, with the strategy's
 * settings nested under a "Strategy" element.
 */
using System;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.IxseaOctans
{
    /// <summary>
    /// Device for this sensor: owns the serial IO setup, the current decode strategy and its data
    /// source wiring, and the per-line validation before decoding.
    /// </summary>
    public class IxseaOctans : Device
    {
        /// <summary>
        /// Backing field; change it only through the IxseaOctansDecodeStrategy property so the
        /// strategy's DataSource stays attached to this device's DataSource.
        /// </summary>
        private IxseaOctansDecodeStrategy ixseaOctansDecodeStrategy;
        /// <summary>
        /// Static, so one dictionary is shared by every instance; it is created on first access in
        /// Resources.
        /// </summary>
        private static ResourceDictionary resources;
        /// <summary>
        /// Raw recording keeps the received ASCII lines as they are.
        /// </summary>
        private const RawFileFormat ImportFormat = RawFileFormat.Ascii;
        public IxseaOctans(Guid id) : base(id)
        {
            Name = "IXSEA OCTANS";

            // The IO id comes from GuidUtility.Create with the device id and "IO", so each device
            // id maps to its own IO id. Name is passed as a lambda so a later rename is picked up,
            // and the transport cuts the stream into messages at each '\n'.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"),
                                        () => Name,  
                                        () => new SerialIOChannel(),
                                        io => new AsciiDataTransport(io.StreamResource,'\n')//\n
                                        , ImportFormat);

            // Assigned through the property, not the field, so the setter adds the strategy's
            // DataSource as a child of the device's DataSource.
            IxseaOctansDecodeStrategy = new IxseaOctansStd1DecodeStrategy(this);
        }

        /// <summary>
        /// Appends a Version attribute and the strategy's settings to the element passed in, then
        /// returns that same element.
        /// </summary>
        public override XElement ConfigToXElement(XElement config)
        {
            // add attributes
            config.Add(new XAttribute("Version", "1.0"));

            // add decode strategy
            config.Add(IxseaOctansDecodeStrategy.ToXElement("Strategy"));

            return config;
        }

        /// <summary>
        /// A null config leaves all settings as they are. A missing "Strategy" element passes null
        /// to FromXElement, which then changes nothing.
        /// </summary>
        public override void ConfigFromXElement(XElement config)
        {
            if (config != null)
            {
                IxseaOctansDecodeStrategy.FromXElement(config.Element("Strategy"));
            }
        }
       
        public override void OnUnloaded()
        {
            // clean up
            base.OnUnloaded();
            // Setting null through the setter detaches and disposes the old strategy. Any later
            // line then ends in the "unable to be decoded" error in Decode.
            IxseaOctansDecodeStrategy = null;
        }
        
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            // The whole buffer is read as ASCII. Trailing CR and LF are removed so the checksum
            // tests and the split see only the sentence text; a line ending in "\r\n" loses both
            // characters.
            var message = Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);
            message = message.TrimEnd('\r', '\n');

            // Check for any invalid bytes
            if (!NmeaSentence.CheckForInvalidBytes(message))
            {
                // The error is stamped with the UTC time converted from the receive system time,
                // and the line is dropped without decoding.
                DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime),
                    Name + " - Invalid bytes detected in message", e.ToString());
                return;
            }

            // Check if there is a checksum
            if (NmeaSentence.HasChecksum(message))
            {
                // Lines without a checksum are accepted; only a checksum that is present has to
                // match.
                if (!NmeaSentence.IsChecksumValid(message))
                {
                    DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime),
                        Name + " - Checksum for OCTANS message failed", e.ToString());
                    return;
                }
            }

            // Both the trimmed text and the raw bytes go on, so the strategy can use either form.
            Decode(e.SysTime, e.Data, message);
        }

        public IxseaOctansDecodeStrategy IxseaOctansDecodeStrategy
        {
            get => ixseaOctansDecodeStrategy;
            // Does nothing when the same instance is assigned. Otherwise the old strategy's
            // DataSource is removed and the old strategy disposed before the new one is attached.
            // Null is allowed and leaves no strategy attached.
            set
            {
                if (ixseaOctansDecodeStrategy != value)
                {
                    if (ixseaOctansDecodeStrategy != null)
                    {
                        DataSource.RemoveChild(ixseaOctansDecodeStrategy.DataSource);
                        ixseaOctansDecodeStrategy.Dispose();
                    }

                    ixseaOctansDecodeStrategy = value;
                    if (ixseaOctansDecodeStrategy != null)
                    {
                        DataSource.AddChild(ixseaOctansDecodeStrategy.DataSource);
                    }
                }
            }
        }

        

        /// <summary>
        /// Splitting on both ',' and '*' puts the checksum in its own last field;
        /// "$HEHDT,123.4,T*hh" becomes "$HEHDT", "123.4", "T", "hh".
        /// </summary>
        private void Decode(TimeSpan systemTime, Byte[] data, string message)
        {
            char[] de = new char[2];
            de[0] = ',';
            de[1] = '*';
            var split = message.Split(de);

            if (IxseaOctansDecodeStrategy != null)
            {
                try
                {
                    // A true result counts the line as a decoded sentence, records its time and
                    // calls PetTheDog. The Std1 strategy returns true for every line that does not
                    // throw, so with it each such line is counted.
                    if (IxseaOctansDecodeStrategy.Decode(systemTime, split, data))
                    {
                        DecodeStatus.Sentences++;
                        DecodeStatus.LastDecodeSysTime = systemTime;
                        DecodeStatus.PetTheDog();
                    }
                }
                catch (Exception e)
                {
                  // Exceptions from the strategy are recorded rather than rethrown, so one bad
                  // line does not stop handling of the next.
                  DecodeStatus.UpdateExceptions($"{Name} - {e.Message}");
                }
            }
            else
            {
                DecodeStatus.UpdateErrors($"{Name} - Message unable to be decoded");
            }
        }

        public override ResourceDictionary Resources
        {
            get
            {
                // Lazy creation with no lock; the first access builds the dictionary that all
                // instances then share.
                if (resources == null)
                {
                    resources = new Views.Dictionary();
                }
                return resources;
            }
        }

        /// <summary>
        /// Builds a new view model on each call.
        /// </summary>
        public override DeviceViewModel CreateViewModel()
        {
            return new ViewModels.MainViewModel(this);
        }
    }


    /// <summary>
    /// Base for decode strategies. It holds latency, the sentence-time flag and sigma values, saves
    /// and loads them as XML, and leaves line decoding to subclasses.
    /// </summary>
    public abstract class IxseaOctansDecodeStrategy : DataSentenceStrategy, IAsciiSplitDecodeDataSentence
    {
        public IxseaOctansDecodeStrategy(IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType)
        {
            // Defaults are zero latency and system time rather than sentence time. Angle and
            // length sigmas start as Empty, and speed sigmas as the default struct value.
            Latency = TimeSpan.FromDays(0);
            UseSentenceTime = false;
            SigmaHeading = Common.Units.Angle.Empty;
            SigmaPitch = Common.Units.Angle.Empty;
            SigmaRoll = Common.Units.Angle.Empty;
            SigmaHeave = Common.Units.Length.Empty;
            SigmaSurge = Common.Units.Length.Empty;
            SigmaSway = Common.Units.Length.Empty;
            SigmaHeaveSpeed = default(Common.Units.Speed);
            SigmaSurgeSpeed = default(Common.Units.Speed);
            SigmaSwaySpeed = default(Common.Units.Speed);
        }
        /// <summary>
        /// Internal setters: outside this assembly these two values change only through
        /// FromXElement.
        /// </summary>
        public TimeSpan Latency { get; internal set; }
        public bool UseSentenceTime { get; internal set; }
        public Common.Units.Angle SigmaHeading { get; set; }
        public Common.Units.Angle SigmaPitch { get; set; }
        public Common.Units.Angle SigmaRoll { get; set; }
        public Common.Units.Length SigmaHeave { get; set; }
        public Common.Units.Length SigmaSurge { get; set; }
        public Common.Units.Length SigmaSway { get; set; }
        public Common.Units.Speed SigmaHeaveSpeed { get; set; }
        public Common.Units.Speed SigmaSurgeSpeed { get; set; }
        public Common.Units.Speed SigmaSwaySpeed { get; set; }

        public override XElement ToXElement(XName name)
        {
            // The Type attribute stores the runtime class name, for example
            // "IxseaOctansStd1DecodeStrategy", next to a fixed Version.
            var element = new XElement(name,
                new XAttribute("Type", GetType().Name),
                new XAttribute("Version", "1.0"));

            element.Add(new XElement("Latency", Latency));
            element.Add(new XElement("UseSentenceTime", UseSentenceTime));
            // Each sigma writes its own element under the given name, and new XElement(XElement)
            // adds a copy of it.
            element.Add(new XElement(SigmaHeading.ToXElement("SigmaHeading")));
            element.Add(new XElement(SigmaPitch.ToXElement("SigmaPitch")));
            element.Add(new XElement(SigmaRoll.ToXElement("SigmaRoll")));
            element.Add(new XElement(SigmaHeave.ToXElement("SigmaHeave")));
            element.Add(new XElement(SigmaSurge.ToXElement("SigmaSurge")));
            element.Add(new XElement(SigmaSway.ToXElement("SigmaSway")));
            element.Add(new XElement(SigmaHeaveSpeed.ToXElement("SigmaHeaveSpeed")));
            element.Add(new XElement(SigmaSurgeSpeed.ToXElement("SigmaSurgeSpeed")));
            element.Add(new XElement(SigmaSwaySpeed.ToXElement("SigmaSwaySpeed")));

            return element;
        }

        /// <summary>
        /// Null input changes nothing. A missing Latency or UseSentenceTime keeps its current
        /// value. A missing sigma becomes a zero value (Angle(0), Length.FromElevation(0),
        /// Speed.FromKnots(0)), not the Empty default from the constructor.
        /// </summary>
        public override void FromXElement(XElement xElement)
        {
            if (xElement != null)
            {
                Latency = (TimeSpan?) xElement.Element("Latency") ?? Latency;
                UseSentenceTime = (bool?) xElement.Element("UseSentenceTime") ?? UseSentenceTime;
                SigmaHeading = xElement.Element("SigmaHeading") != null ? new Common.Units.Angle(xElement.Element("SigmaHeading")) : new Common.Units.Angle(0);
                SigmaPitch = xElement.Element("SigmaPitch") != null ? new Common.Units.Angle(xElement.Element("SigmaPitch")) : new Common.Units.Angle(0);
                SigmaRoll = xElement.Element("SigmaRoll") != null ? new Common.Units.Angle(xElement.Element("SigmaRoll")) : new Common.Units.Angle(0);
                SigmaHeave = xElement.Element("SigmaHeave") != null ? new Common.Units.Length(xElement.Element("SigmaHeave")) :     Common.Units.Length.FromElevation(0);
                SigmaSurge = xElement.Element("SigmaSurge") != null ? new Common.Units.Length(xElement.Element("SigmaSurge")) :    Common.Units.Length.FromElevation(0);
                SigmaSway = xElement.Element("SigmaSway") != null ? new Common.Units.Length(xElement.Element("SigmaSway")) :      Common.Units.Length.FromElevation(0);
                SigmaHeaveSpeed = xElement.Element("SigmaHeaveSpeed") != null ? new Common.Units.Speed(xElement.Element("SigmaHeaveSpeed")) : Common.Units.Speed.FromKnots(0);
                SigmaSurgeSpeed = xElement.Element("SigmaSurgeSpeed") != null ? new Common.Units.Speed(xElement.Element("SigmaSurgeSpeed")) : Common.Units.Speed.FromKnots(0);
                SigmaSwaySpeed = xElement.Element("SigmaSwaySpeed") != null ? new Common.Units.Speed(xElement.Element("SigmaSwaySpeed")) : Common.Units.Speed.FromKnots(0);
            }
        }

        /// <summary>
        /// Receives one line split on ',' and '*' plus its raw bytes. Returning true makes the
        /// device count the line as a decoded sentence.
        /// </summary>
        public abstract bool Decode(TimeSpan systemTime, string[] split, byte[] data);
        public override void Dispose()
        {
        }
    }



    /// <summary>
    /// Strategy that assembles OctansDataSentence cycles, each starting at a heading (HDT) line,
    /// and publishes their observations to fourteen child data sources.
    /// </summary>
    public class IxseaOctansStd1DecodeStrategy : IxseaOctansDecodeStrategy
    {
        /// <summary>
        /// Registers the category name and sentence type with the base, then creates every child
        /// data source once; the get-only properties are fixed from here on.
        /// </summary>
        public IxseaOctansStd1DecodeStrategy(IUniqueName parent) : base(parent, "OCTANS STD 1", typeof(DataSentences.OctansDataSentence))
        {
            OctansDataSentence = null;

            // Child Data Source
            HeadingDataSource = DataSource.AddChild<HeadingObservation>("Heading", "Heading");
            HeaveDataSource = DataSource.AddChild<HeaveObservation>("Heave", "Heave");
            PitchRollDataSource = DataSource.AddChild<PitchRollObservation>("PitchRoll", "PitchRoll");
            VelocityHorizontalDataSource = DataSource.AddChild<VelocityHorizontalObservation>("VelocityHorizontal","Surge and Sway Velocity");
            // This child is keyed by the observation type's name, while the others use literal
            // keys.
            VelocityVerticalDataSource = DataSource.AddChild<VelocityVerticalObservation>(typeof(VelocityVerticalObservation).Name,"Heave Velocity");
            LatitudeDegreesDataSource = DataSource.AddChild<DoubleObservation>("Latitude Degrees");
            SpeedDataSource = DataSource.AddChild<SpeedObservation>("Speed");
            PitchStatusDataSource = DataSource.AddChild<BooleanObservation>("Pitch Status");
            RollStatusDataSource = DataSource.AddChild<BooleanObservation>("Roll Status");
            HeadingStatusDataSource = DataSource.AddChild<BooleanObservation>("Heading Status");
            HeaveStatusDataSource = DataSource.AddChild<BooleanObservation>("Heave Status");
            LinearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>("Linear Velocity 3D");
            AngularVelocityDataSource = DataSource.AddChild<AngularVelocityObservation>("Angular Velocity 3D");
            SurgeSwayDataSource = DataSource.AddChild<SurgeSwayObservation>("SurgeSway", "Surge and Sway");

        }
        /// <summary>
        /// Adds the three sentence flags to the base element; the ZDA flag is written under the
        /// name "ZdaMessageIncluded".
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(new XElement("ZdaMessageIncluded", zdaMessageIsIncluded));
            element.Add(new XElement("OverrideHeadingStatusFlag",OverrideHeadingStatusFlag));
            element.Add(new XElement("HasPhrot", HasPHROT));
            return element;
        }

        /// <summary>
        /// Base settings load first. A missing ZDA flag keeps its current value, while a missing
        /// heading-override or PHROT flag resets to false.
        /// </summary>
        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
            if (xElement == null)
                return;
            zdaMessageIsIncluded = (bool?)xElement.Element("ZdaMessageIncluded") ?? zdaMessageIsIncluded;
            OverrideHeadingStatusFlag = (bool?)xElement.Element("OverrideHeadingStatusFlag") ?? false;
            HasPHROT = (bool?)xElement.Element("HasPhrot") ?? false;
        }
        /// <summary>
        /// Sentence under assembly; null until the first HDT line, then replaced at every HDT line.
        /// </summary>
        public DataSentences.OctansDataSentence  OctansDataSentence { get; set; }
        public DataSource<HeadingObservation> HeadingDataSource { get; }
        public DataSource<PitchRollObservation> PitchRollDataSource { get; }
        public DataSource<HeaveObservation> HeaveDataSource { get; }
        public DataSource<VelocityHorizontalObservation> VelocityHorizontalDataSource { get; }
        public DataSource<VelocityVerticalObservation> VelocityVerticalDataSource { get; }
        public DataSource<LinearVelocityObservation> LinearVelocityDataSource { get; }
        public DataSource<AngularVelocityObservation> AngularVelocityDataSource { get; }
        public DataSource<DoubleObservation> LatitudeDegreesDataSource { get; }
        public DataSource<SpeedObservation> SpeedDataSource { get; }
        public DataSource<BooleanObservation> HeadingStatusDataSource { get; }
        public DataSource<BooleanObservation> PitchStatusDataSource { get; }
        public DataSource<BooleanObservation> RollStatusDataSource { get; }
        public DataSource<BooleanObservation> HeaveStatusDataSource { get; }
        public DataSource<SurgeSwayObservation> SurgeSwayDataSource { get; }

        bool zdaMessageIsIncluded;

        public bool ZdaMessageIsIncluded
        {
            get => zdaMessageIsIncluded;
            set
            {
                if (value != zdaMessageIsIncluded)
                {
                    zdaMessageIsIncluded = value;
                }
            }
        }

        bool hasPhRot;
        public bool HasPHROT
        {
            get => hasPhRot;
            set => hasPhRot = value;
        }

        public bool OverrideHeadingStatusFlag { get; set; }

        /// <summary>
        /// Settings are copied into the sentence only when it is created at an HDT line, so a
        /// changed setting takes effect from the next HDT line. Results are published only after a
        /// line leaves the sentence reporting MessagecycleCompleted.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            // Setup flags for decode routine
            if (NmeaHdt.ThisIsMe(split[0]))  // HDT message
            {
                // Setup decode helper class
                OctansDataSentence = new DataSentences.OctansDataSentence(systemTime);
                OctansDataSentence.OverrideHeadingStatusFlag = OverrideHeadingStatusFlag;
                OctansDataSentence.HasPHROT = HasPHROT;
                OctansDataSentence.ZdaMessageIsIncluded = ZdaMessageIsIncluded;
                OctansDataSentence.UseSentenceTime = UseSentenceTime;
                OctansDataSentence.Latency = Latency;
                OctansDataSentence.SigmaHeading = SigmaHeading;
                OctansDataSentence.SigmaPitch = SigmaPitch;
                OctansDataSentence.SigmaRoll = SigmaRoll;
                OctansDataSentence.SigmaHeave = SigmaHeave;
                OctansDataSentence.SigmaSurge = SigmaSurge;
                OctansDataSentence.SigmaSway = SigmaSway;
                OctansDataSentence.SigmaHeaveSpeed = SigmaHeaveSpeed;
                OctansDataSentence.SigmaSurgeSpeed = SigmaSurgeSpeed;
                OctansDataSentence.SigmaSwaySpeed = SigmaSwaySpeed;
            }

            // Lines before the first HDT line have no sentence and are skipped here, yet Decode
            // still returns true for them.
            OctansDataSentence?.Decode(systemTime, split, data);

            if (OctansDataSentence != null && OctansDataSentence.MessagecycleCompleted)
            {
                // Each getter returns an observation or null; only non-null results are published,
                // each to its matching data source.
                var head = OctansDataSentence.GetHeadingObservation();
                if (head != null)
                {
                    HeadingDataSource.Publish(head);
                }

                var rp = OctansDataSentence.GetPitchRollObservation();
                if (rp != null)
                {
                    PitchRollDataSource.Publish(rp);
                }

                var vh = OctansDataSentence.GetVelocityHorizontalObservation();
                if (vh != null)
                {
                    VelocityHorizontalDataSource.Publish(vh);
                }

                var vv = OctansDataSentence.GetVelocityVerticalObservation();
                if (vv != null)
                {
                    VelocityVerticalDataSource.Publish(vv);
                }

                var latDegs = OctansDataSentence.GetLatitudeDegreesObservation();
                if (latDegs != null)
                {
                    LatitudeDegreesDataSource.Publish(latDegs);
                }

                var speed = OctansDataSentence.GetSpeedObservation();
                if (speed != null)
                {
                    SpeedDataSource.Publish(speed);
                }

                var headingStatus = OctansDataSentence.GetHeadingStatusObservation();
                if (headingStatus != null)
                {
                    HeadingStatusDataSource.Publish(headingStatus);
                }

                var rollStatus = OctansDataSentence.GetRollStatusObservation();
                if (rollStatus != null)
                {
                    RollStatusDataSource.Publish(rollStatus);
                }

                var pitchStatus = OctansDataSentence.GetPitchStatusObservation();
                if (pitchStatus != null)
                {
                    PitchStatusDataSource.Publish(pitchStatus);
                }

                var heaveFlagStatus = OctansDataSentence.GetHeaveStatusObservation();
                if (heaveFlagStatus != null)
                {
                    HeaveStatusDataSource.Publish(heaveFlagStatus);
                }

                var heave = OctansDataSentence.GetHeaveObservation();
                if (heave != null)
                {
                    HeaveDataSource.Publish(heave);
                }
                var linearVelocity = OctansDataSentence.GetLinearVelocityObservation();
                if (linearVelocity != null)
                    LinearVelocityDataSource.Publish(linearVelocity);

                var angularVelocity = OctansDataSentence.GetAngularVelocityObservation();
                if (angularVelocity != null)
                    AngularVelocityDataSource.Publish(angularVelocity);

                var surgeSway = OctansDataSentence.GetSurgeSwayObservation();
                if (surgeSway != null)
                {
                    SurgeSwayDataSource.Publish(surgeSway);
                }

                // Runs after all observations are published, passing the completed sentence
                // itself.
                NotifyNewDataSentence(OctansDataSentence);
            }
            // Always true, so the device counts every line that reaches here, including lines
            // skipped before the first HDT line.
            return true;
        }
    }
}
