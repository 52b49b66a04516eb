/*
 * Holds the settings of one profile: which data sources to use, sensor offsets, quality
 * thresholds, averaging and timing, display and logging choices, and nested warning, file and bin
 * settings. The parameterless constructor fills in defaults, takes its folders from
 * Config.LocalDataProjectFolder and creates the Temp and Completed folders on disk. The copy
 * constructor runs those defaults and then calls UpdateFrom. ToXElement and FromXElement carry
 * most values through XML; when an element is missing, FromXElement falls back either to a fixed
 * value or to what the instance already holds, so the result depends on the instance it is called
 * on. UpdateFrom and FromXElement update WarningLimits, FileControl and BinControlSettings in
 * place instead of replacing them.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework.Framework;
using System;
using System.IO;
using System.Xml.Linq;

namespace ElleVo.AdcpProfiler.Models
{
    /// <summary>
    /// Meets IConfigChanged through the ConfigChanged event and NotifyConfigChanged, and IEquatable
    /// through the value comparison at the end of the class.
    /// </summary>
    class ProfilerSettings : IConfigChanged, IEquatable<ProfilerSettings>
    {
        /// <summary>
        /// Builds the defaults that FromXElement and UpdateFrom later overwrite; the constructor
        /// touches the file system, so creating an instance can throw I/O exceptions.
        /// </summary>
        public ProfilerSettings()
        {
            Name = "Profile";

            const string AdcpData = "AdcpData";
            const string ThirdPartyData = "ThirdPartyData";

            string localdataFolder = Config.LocalDataProjectFolder;
            // DataFolder has to be assigned before the CreateDirectory calls below, because both
            // folder paths are computed from it on each read.
            DataFolder = Path.Combine(localdataFolder, AdcpData);
            ThirdPartyDataFolder = Path.Combine(localdataFolder, ThirdPartyData);

            // Directory.CreateDirectory also creates any missing parent folders and does nothing
            // when the folder already exists, so building many instances is harmless.
            Directory.CreateDirectory(TemporaryProfilesFolder);
            Directory.CreateDirectory(CompletedProfilesFolder);

            UseExternalElevation = false;
            UseExternalHeading = false;

            // BodyStateDataSource is not assigned here, but a Guid property starts as all zeros,
            // which equals Guid.Empty.
            AdcpDataSource = Guid.Empty;
            HeadingDataSource = Guid.Empty;
            ElevationDataSource = Guid.Empty;
            Geographic2DDataSource = Guid.Empty;
            TemperatureDataSource = Guid.Empty;
            VelocityHorizontalDataSource = Guid.Empty;
            SeabedElevationDataSource = Guid.Empty;
            GroundSpeedDataSource = Guid.Empty;

            ElevationCMinusO = Length.Empty;

            HeadingCMinusO = Angle.Empty;

            OrientationControl = AdcpOrientationControl.FromMessage;

            // Not written by ToXElement, so this 30 second default survives an XML round trip on a
            // fresh instance.
            MaxExternalSensorsDataGap = TimeSpan.FromSeconds(30);

            ShowMean = true;
            ShowMedian = false;

            // Byte thresholds in the range 0 to 255; FromXElement narrows the stored int back to
            // this range.
            MinCorrelationMagnitude = 50;
            MinEchoIntensity = 50;

            // Stored in XML as ticks, so one second is written as 10000000.
            ProcessInterval = TimeSpan.FromSeconds(1);
            AveragingSamples = 30;
            CorrectForVesselSpeed = true;

            LoggingEnabled = true;

            FileControl = new FileControl();
            WarningLimits = new WarningLimits();
            BinControlSettings = new BinControlSettings();

            MaxSpeed = Speed.FromKnots(8);
        }

        /// <summary>
        /// The chained this() first creates Temp and Completed under the default data folder; only
        /// afterwards does UpdateFrom copy the other instance's DataFolder, whose subfolders are
        /// not created here.
        /// </summary>
        public ProfilerSettings(ProfilerSettings other) : this()
        {
            UpdateFrom(other);
        }

        public void Save()
        {
            
        }

        /// <summary>
        /// Copies every value from other, which must not be null; the nested settings objects keep
        /// their own instances and copy the other's values through their own UpdateFrom.
        /// </summary>
        public void UpdateFrom(ProfilerSettings other)
        {
            Name = other.Name;
            DataFolder = other.DataFolder;
            ThirdPartyDataFolder = other.ThirdPartyDataFolder;

            AdcpDataSource = other.AdcpDataSource;
            HeadingDataSource = other.HeadingDataSource;
            ElevationDataSource = other.ElevationDataSource;
            Geographic2DDataSource = other.Geographic2DDataSource;
            TemperatureDataSource = other.TemperatureDataSource;
            BodyStateDataSource = other.BodyStateDataSource;
            GroundSpeedDataSource = other.GroundSpeedDataSource;
            VelocityHorizontalDataSource = other.VelocityHorizontalDataSource;
            SeabedElevationDataSource = other.SeabedElevationDataSource;

            UseExternalElevation = other.UseExternalElevation;
            UseExternalHeading = other.UseExternalHeading;

            // Builds new Length and Angle values from the other instance's values instead of
            // assigning them directly.
            ElevationCMinusO = new Length( other.ElevationCMinusO );
            HeadingCMinusO = new Angle( other.HeadingCMinusO );

            MaxExternalSensorsDataGap = other.MaxExternalSensorsDataGap;

            ErrorStdDevFilterFactor = other.ErrorStdDevFilterFactor;

            CorrectForVesselSpeed = other.CorrectForVesselSpeed;

            ShowMean = other.ShowMean;
            ShowMedian = other.ShowMedian;
            ShowSmoothedMean = other.ShowSmoothedMean;

            MinCorrelationMagnitude = other.MinCorrelationMagnitude;
            MinEchoIntensity = other.MinEchoIntensity;

            StartTimeUtc = other.StartTimeUtc;
            EndTimeUtc = other.EndTimeUtc;

            AveragingSamples = other.AveragingSamples;
            ProcessInterval = other.ProcessInterval;

            LoggingEnabled = other.LoggingEnabled;

            WarningLimits.UpdateFrom(other.WarningLimits);
            FileControl.UpdateFrom(other.FileControl);
            BinControlSettings.UpdateFrom(other.BinControlSettings);

            OrientationControl = other.OrientationControl;

            MaxSpeed = other.MaxSpeed;
        }

        public XElement ToXElement(XName name)
        {
            // DataFolder, ThirdPartyDataFolder, MaxExternalSensorsDataGap and
            // ErrorStdDevFilterFactor are not part of this element, and ProcessInterval is written
            // as a tick count.
            XElement e = new XElement(name,
                    new XElement("AdcpDataSource", AdcpDataSource.ToString()),

                    new XElement("Name", Name),

                    new XElement("HeadingDataSource", HeadingDataSource.ToString()),

                    new XElement("ElevationDataSource", ElevationDataSource.ToString()),

                    new XElement("Geographic2DDataSource", Geographic2DDataSource.ToString()),

                    new XElement("TemperatureDataSource", TemperatureDataSource.ToString()),

                    new XElement("BodyStateDataSource", BodyStateDataSource.ToString()),

                    new XElement("SeabedElevationDataSource", SeabedElevationDataSource.ToString()),
                    
                    new XElement("VelocityHorizontalDataSource", VelocityHorizontalDataSource.ToString()),

                    new XElement("UseExternalElevation", UseExternalElevation),

                    new XElement("UseExternalHeading", UseExternalHeading),

                    ElevationCMinusO.ToXElement("ElevationCMinusO"),

                    HeadingCMinusO.ToXElement("HeadingCMinusO"),

                    new XElement("ShowMean", ShowMean),
                    new XElement("ShowMedian", ShowMedian),
                    new XElement("ShowSmoothedMean", ShowSmoothedMean),

                    new XElement("MinCorrelationMagnitude", MinCorrelationMagnitude),
                    new XElement("MinEchoIntensity", MinEchoIntensity),

                    new XElement("AveragingSamples", AveragingSamples),
                    new XElement("ProcessInterval", ProcessInterval.Ticks),
                    new XElement("LoggingEnabled", LoggingEnabled),
                    new XElement("CorrectForVesselSpeed", CorrectForVesselSpeed),
                    new XElement("OrientationControl", OrientationControl),

                    WarningLimits.ToXElement("WarningLimits"),
                    FileControl.ToXElement("FileControl"),
                    BinControlSettings.ToXElement("BinControlSettings"),
                    MaxSpeed.ToXElement("MaxSpeed"),
                    new XElement("GroundSpeedDataSource", GroundSpeedDataSource.ToString())
                );

            // The times are added only when set, so an absent element reads back as null in
            // FromXElement.
            if (StartTimeUtc.HasValue)
                e.Add(new XElement("StartTimeUtc", StartTimeUtc));
            if (EndTimeUtc.HasValue)
                e.Add(new XElement("EndTimeUtc", EndTimeUtc));

            return e;
        }

        /// <summary>
        /// A null element leaves every value as it was. Otherwise each value is read by child name,
        /// so the order of elements in the XML does not matter.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // Casting a missing XElement to string or to a nullable type yields null, which the ??
            // operator turns into the fallback.
            Name = (string)element.Element("Name") ?? "Profile";

            // A missing source id falls back to Guid.Empty; a present but malformed Guid text
            // makes the cast throw.
            AdcpDataSource = (Guid?)element.Element("AdcpDataSource") ?? Guid.Empty;
            HeadingDataSource = (Guid?)element.Element("HeadingDataSource") ?? Guid.Empty;
            ElevationDataSource = (Guid?)element.Element("ElevationDataSource") ?? Guid.Empty;
            Geographic2DDataSource = (Guid?)element.Element("Geographic2DDataSource") ?? Guid.Empty;
            TemperatureDataSource = (Guid?)element.Element("TemperatureDataSource") ?? Guid.Empty;
            BodyStateDataSource = (Guid?)element.Element("BodyStateDataSource") ?? Guid.Empty;
            VelocityHorizontalDataSource = (Guid?)element.Element("VelocityHorizontalDataSource") ?? Guid.Empty;
            GroundSpeedDataSource = (Guid?)element.Element("GroundSpeedDataSource") ?? Guid.Empty;
            SeabedElevationDataSource = (Guid?)element.Element("SeabedElevationDataSource") ?? Guid.Empty;

            UseExternalElevation = (bool?)element.Element("UseExternalElevation") ?? false;
            UseExternalHeading = (bool?)element.Element("UseExternalHeading") ?? false;

            // These fall back to Empty, not to the instance's current value.
            ElevationCMinusO = (Length?)element.Element("ElevationCMinusO") ?? Length.Empty;
            HeadingCMinusO = (Angle?)element.Element("HeadingCMinusO") ?? Angle.Empty;

            BinControlSettings.FromXElement(element.Element("BinControlSettings"));

            // These fall back to the current value: on a fresh instance a missing ShowMean stays
            // true and a missing ShowMedian stays false.
            ShowMean = (bool?)element.Element("ShowMean") ?? ShowMean;
            ShowMedian = (bool?)element.Element("ShowMedian") ?? ShowMedian;
            ShowSmoothedMean = (bool?)element.Element("ShowSmoothedMean") ?? ShowSmoothedMean;

            // Read as int, then narrowed to byte; in an unchecked context 300 becomes 44 and -1
            // becomes 255.
            MinCorrelationMagnitude = (byte)((int?)element.Element("MinCorrelationMagnitude") ?? MinCorrelationMagnitude);
            MinEchoIntensity = (byte)((int?)element.Element("MinEchoIntensity") ?? MinEchoIntensity);

            // No fallback, so a missing element clears a time that was set before.
            StartTimeUtc = (DateTime?)element.Element("StartTimeUtc");
            EndTimeUtc = (DateTime?)element.Element("EndTimeUtc");

            // GetElementValue is passed the current value; ProcessInterval is read back as a tick
            // count and turned into a TimeSpan.
            AveragingSamples = element.GetElementValue("AveragingSamples", AveragingSamples);
            ProcessInterval = TimeSpan.FromTicks(element.GetElementValue("ProcessInterval", ProcessInterval.Ticks));

            WarningLimits.FromXElement(element.Element("WarningLimits"));
            FileControl.FromXElement(element.Element("FileControl"));

            // A missing LoggingEnabled becomes false even though the constructor's default is
            // true, while a missing CorrectForVesselSpeed becomes true.
            LoggingEnabled = (bool?)element.Element("LoggingEnabled") ?? false;
            CorrectForVesselSpeed = (bool?)element.Element("CorrectForVesselSpeed") ?? true;
            
            OrientationControl = element.GetElementValue("OrientationControl", AdcpOrientationControl.FromMessage);

            // SpecifyKind relabels the value as UTC without shifting its clock time, so a time
            // read with no zone marker is treated as already being UTC.
            if (StartTimeUtc != null)
                StartTimeUtc = DateTime.SpecifyKind((DateTime)StartTimeUtc, DateTimeKind.Utc);

            if (EndTimeUtc != null)
                EndTimeUtc = DateTime.SpecifyKind((DateTime)EndTimeUtc, DateTimeKind.Utc);

            // MaxSpeed keeps its current value when missing: 8 knots on a fresh instance.
            MaxSpeed = (Speed?)element.Element("MaxSpeed") ?? MaxSpeed;
        }

        public string Name { get; set; }
        public string DataFolder { get; set; }
        public string ThirdPartyDataFolder { get; set; }
        /// <summary>
        /// Computed from DataFolder on every read, for example DataFolder ending in AdcpData gives
        /// AdcpData\Completed; changing DataFolder later does not create the folder.
        /// </summary>
        public string CompletedProfilesFolder => Path.Combine(DataFolder, "Completed");
        public string TemporaryProfilesFolder => Path.Combine(DataFolder, "Temp");

        public Guid AdcpDataSource { get; set; }
        public Guid HeadingDataSource { get; set; }
        public Guid ElevationDataSource { get; set; }
        public Guid Geographic2DDataSource { get; set; }
        public Guid TemperatureDataSource { get; set; }
        public Guid VelocityHorizontalDataSource { get; set; }
        public Guid GroundSpeedDataSource { get; set; }
        public Guid SeabedElevationDataSource { get; set; }
        public Guid BodyStateDataSource { get; set; }

        public bool CorrectForVesselSpeed { get; set; }
        public bool UseExternalElevation { get; set; }
        public bool UseExternalHeading { get; set; }
        public bool LoggingEnabled { get; set; }

        public Length ElevationCMinusO { get; set; }

        public Angle HeadingCMinusO { get; set; }

        public TimeSpan MaxExternalSensorsDataGap { get; set; }

        public double ErrorStdDevFilterFactor { get; set; }

        public bool ShowMean { get; set; }
        public bool ShowMedian { get; set; }
        public bool ShowSmoothedMean { get; set; }

        public byte MinCorrelationMagnitude { get; set; }
        public byte MinEchoIntensity { get; set; }

        public DateTime? StartTimeUtc { get; set; }
        public DateTime? EndTimeUtc { get; set; }

        public int AveragingSamples { get; set; }
        public Speed MaxSpeed { get; set; }

        public TimeSpan ProcessInterval { get; set; }

        public WarningLimits WarningLimits { get; set; }

        public FileControl FileControl { get; set; }
        public BinControlSettings BinControlSettings { get; set; }
        /// <summary>
        /// Only code in the same assembly can change this; outside callers set it through
        /// UpdateFrom or FromXElement.
        /// </summary>
        public AdcpOrientationControl OrientationControl { get; internal set; }

        public event EventHandler<EventArgs> ConfigChanged;
        /// <summary>
        /// Raises ConfigChanged when there are subscribers and swallows any exception a handler
        /// throws. If one handler in the list throws, the handlers after it are not called.
        /// </summary>
        public void NotifyConfigChanged()
        {
            try
            {
                ConfigChanged?.Invoke(this, EventArgs.Empty);
            }
            catch { }
        }

        /// <summary>
        /// Returns false for null and true for the same instance. Otherwise it compares the members
        /// value by value.
        /// </summary>
        public bool Equals(ProfilerSettings other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            // StartTimeUtc and EndTimeUtc play no part in equality. FileControl goes through the
            // static object.Equals, which also accepts a null on either side.
            return string.Equals( DataFolder, other.DataFolder) 
                && string.Equals(ThirdPartyDataFolder, other.ThirdPartyDataFolder) 
                && AdcpDataSource.Equals(other.AdcpDataSource)
                && HeadingDataSource.Equals(other.HeadingDataSource)
                && ElevationDataSource.Equals(other.ElevationDataSource)
                && Geographic2DDataSource.Equals(other.Geographic2DDataSource)
                && TemperatureDataSource.Equals(other.TemperatureDataSource)
                && BodyStateDataSource.Equals(other.BodyStateDataSource)
                && GroundSpeedDataSource.Equals(other.GroundSpeedDataSource)
                && CorrectForVesselSpeed == other.CorrectForVesselSpeed
                && VelocityHorizontalDataSource.Equals(other.VelocityHorizontalDataSource)
                && SeabedElevationDataSource.Equals(other.SeabedElevationDataSource)
                && UseExternalElevation == other.UseExternalElevation
                && UseExternalHeading == other.UseExternalHeading
                && ElevationCMinusO.Equals(other.ElevationCMinusO)
                && HeadingCMinusO.Equals(other.HeadingCMinusO)
                && BinControlSettings.Equals(other.BinControlSettings)
                && MaxExternalSensorsDataGap.Equals(other.MaxExternalSensorsDataGap)
                && ErrorStdDevFilterFactor.Equals(other.ErrorStdDevFilterFactor)
                && ShowMean == other.ShowMean
                && ShowMedian == other.ShowMedian
                && ShowSmoothedMean == other.ShowSmoothedMean

                && MinCorrelationMagnitude == other.MinCorrelationMagnitude
                && MinEchoIntensity == other.MinEchoIntensity

                && AveragingSamples.Equals(other.AveragingSamples)
                && ProcessInterval.Equals(other.ProcessInterval)

                && WarningLimits.Equals(other.WarningLimits)
                && Equals(FileControl, other.FileControl)

                && LoggingEnabled == other.LoggingEnabled

                && OrientationControl == other.OrientationControl

                && MaxSpeed == other.MaxSpeed

                && Name == other.Name;
        }

        /// <summary>
        /// Requires the exact same runtime type, so an instance of a derived type never equals a
        /// plain ProfilerSettings, and vice versa.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != this.GetType())
                return false;
            return Equals((ProfilerSettings)obj);
        }
    }
}
