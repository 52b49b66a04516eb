/*
 * Holds the settings for an iXBlue INS device: auto-mode depth switching, warning thresholds,
 * firmware version, CRS code and debug flag. Every constructor first applies the defaults from the
 * parameterless one; the copy and XML constructors then overwrite them through UpdateFrom or
 * FromXElement. ToXElement writes the AutoMode, WarningLevels, FirmwareVersion, CrsCode and
 * DebugMode elements that FromXElement reads back by name. Equality compares all ten settings
 * properties.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.IO.IxBlueIns
{
    public class IxBlueInsConfig : IEquatable<IxBlueInsConfig>
    {
        /// <summary>
        /// Fallback values used by the parameterless constructor and by FromXElement where it
        /// supplies a default.
        /// </summary>
        private readonly Length defaultAutoSwitchDepth = Length.FromMetres(20);
        private readonly Length defaultPositionWarningLevel = Length.FromMetres(5);
        private readonly Angle defaultAngularWarningLevel = new Angle(5);
        private readonly Speed defaultVelocityWarningLevel = new Speed(5d);
        /// <summary>
        /// Fixed at 500 ms; it is neither serialized nor compared in Equals.
        /// </summary>
        public readonly TimeSpan ConfigMessageTimeout = new TimeSpan(0,0,0,0, 500);

        /// <summary>
        /// AutoModeEnabled and DebugMode are not assigned here, so they start as false.
        /// </summary>
        public IxBlueInsConfig()
        {
            // Initialize to default values
            AutoPositionSwitchDepthThreshold = new Length(defaultAutoSwitchDepth);            
            PositionWarningLevel = defaultPositionWarningLevel;
            DepthWarningLevel = new Length(defaultPositionWarningLevel);
            HeadingWarningLevel = new Angle(defaultAngularWarningLevel);
            AttitudeWarningLevel = new Angle(defaultAngularWarningLevel);
            VelocityWarningLevel = defaultVelocityWarningLevel;
            Geodetic2dCRS = Geodetics.GeodeticConstants.WGS84Geo2DCrsCode;
            FirmwareVersion = FirmwareVersion.Pack11AndNewer;
        }

        /// <summary>
        /// Runs the defaults first, then copies every settings property from other.
        /// </summary>
        public IxBlueInsConfig(IxBlueInsConfig other)
            : this()
        {
            UpdateFrom(other);
        }

        public IxBlueInsConfig(XElement element)
            : this()
        {
            FromXElement(element);
        }

        /// <summary>
        /// Copies all ten properties that Equals compares, so afterwards this.Equals(other) holds
        /// if the unit types' Equals and copy constructors agree.
        /// </summary>
        public void UpdateFrom(IxBlueInsConfig other)
        {
            AutoModeEnabled = other.AutoModeEnabled;
            AutoPositionSwitchDepthThreshold = new Length(other.AutoPositionSwitchDepthThreshold);            
            PositionWarningLevel = new Length(other.PositionWarningLevel);
            DepthWarningLevel = new Length(other.DepthWarningLevel);
            HeadingWarningLevel = new Angle(other.HeadingWarningLevel);
            AttitudeWarningLevel = new Angle(other.AttitudeWarningLevel);
            VelocityWarningLevel = other.VelocityWarningLevel;
            Geodetic2dCRS = other.Geodetic2dCRS;
            FirmwareVersion = other.FirmwareVersion;
            DebugMode = other.DebugMode;
        }

        /// <summary>
        /// Properties whose section is absent keep their current values.
        /// </summary>
        public void FromXElement(XElement element)
        {
            // Accepts either the AutoMode element itself or a parent that contains it, so a lone
            // section can be passed in.
            var autoModeElement = element.Name == "AutoMode" ? element : element.Element("AutoMode");
            if (autoModeElement != null)
            {
                AutoModeEnabled = autoModeElement.GetAttributeValue<bool>("IsEnabled", false);
                // A missing Threshold element falls back to 20 m.
                AutoPositionSwitchDepthThreshold = new Length(autoModeElement.Element("Threshold"), defaultAutoSwitchDepth);
            }

            // Same pattern as AutoMode: the element may be the WarningLevels section or its
            // parent.
            var warningLevels = element.Name == "WarningLevels" ? element : element.Element("WarningLevels");
            if (warningLevels != null)
            {
                PositionWarningLevel = new Length(warningLevels.Element("Position"));
                DepthWarningLevel = new Length(warningLevels.Element("Depth"));
                HeadingWarningLevel = new Angle(warningLevels.Element("Heading"));
                AttitudeWarningLevel = new Angle(warningLevels.Element("Attitude"));
                VelocityWarningLevel = new Speed(warningLevels.Element("Velocity"), defaultVelocityWarningLevel);
            }
            // Unlike the two sections, these three are always assigned, so a missing element
            // resets the value to its default instead of keeping the current one.
            FirmwareVersion = element.GetElementValue<FirmwareVersion>("FirmwareVersion", FirmwareVersion.Pack11AndNewer);
            // The explicit int? conversion of XElement yields null for a missing element, which
            // selects the WGS84 code.
            Geodetic2dCRS = (int?)element.Element("CrsCode") ?? Geodetics.GeodeticConstants.WGS84Geo2DCrsCode;
            DebugMode = (bool?)element.Element("DebugMode") ?? false;
        }

        /// <summary>
        /// Always writes both sections and all five warning levels. FromXElement looks them up by
        /// name, so Attitude coming before Heading here does not matter.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            element.Add(new XElement("AutoMode", new XAttribute("IsEnabled", AutoModeEnabled), AutoPositionSwitchDepthThreshold.ToXElement("Threshold")));            
            element.Add(new XElement("WarningLevels", PositionWarningLevel.ToXElement("Position"), DepthWarningLevel.ToXElement("Depth"), AttitudeWarningLevel.ToXElement("Attitude"), HeadingWarningLevel.ToXElement("Heading"), VelocityWarningLevel.ToXElement("Velocity")));
            element.Add(new XElement("FirmwareVersion", FirmwareVersion));
            element.Add(new XElement("CrsCode", Geodetic2dCRS));
            element.Add(new XElement("DebugMode", DebugMode));
            return element;
        }

        public FirmwareVersion FirmwareVersion { get; set; }

        public int Geodetic2dCRS { get; set; }

        public bool DebugMode { get; set; }

        public bool AutoModeEnabled { get; set; }        

        public Length AutoPositionSwitchDepthThreshold { get; set; }

        public Length PositionWarningLevel { get; set; }

        public Length DepthWarningLevel { get; set; }

        public Angle AttitudeWarningLevel { get; set; }

        public Angle HeadingWarningLevel { get; set; }

        public Speed VelocityWarningLevel { get; set; }

        #region IEquatable implementation

        /// <summary>
        /// Length, Angle and Speed values are compared through their own Equals.
        /// </summary>
        public bool Equals(IxBlueInsConfig other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return FirmwareVersion == other.FirmwareVersion
                && Geodetic2dCRS == other.Geodetic2dCRS
                && DebugMode == other.DebugMode
                && AutoModeEnabled == other.AutoModeEnabled
                && AutoPositionSwitchDepthThreshold.Equals(other.AutoPositionSwitchDepthThreshold)
                && PositionWarningLevel.Equals(other.PositionWarningLevel)
                && DepthWarningLevel.Equals(other.DepthWarningLevel)
                && AttitudeWarningLevel.Equals(other.AttitudeWarningLevel)
                && HeadingWarningLevel.Equals(other.HeadingWarningLevel)
                && VelocityWarningLevel.Equals(other.VelocityWarningLevel);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // An exact type match is required, so a derived instance never equals a base one.
            if (obj.GetType() != GetType())
                return false;

            return Equals((IxBlueInsConfig) obj);
        }

        #endregion
    
    }
}
