/*
 * Holds the Lodestar system settings and converts them to and from XML. The default constructor
 * fills in defaults, and the copy constructor copies each setting. ToXElement writes
 * CommandsEnabled, an AutoMode block, a WarningLevels block and CrsCode, and FromXElement reads
 * that layout, keeping current values for most missing elements. The explicit conversion builds a
 * default config and reads the XML into it, giving null for null input or any read failure. Equals
 * compares every setting.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;

namespace ElleVo.IO.Lodestar.Models
{
    /// <summary>
    /// Class to define the general configuration for the Lodestar system
    /// </summary>
    internal class LodestarSystemConfig : IEquatable<LodestarSystemConfig>
    {
        /// <summary>
        /// Defaults for the constructor. The threshold and velocity defaults also serve as
        /// FromXElement fallbacks when those elements are missing.
        /// </summary>
        private readonly Length defaultAutoSwitchDepth = Length.FromMetres(20);
        private readonly Length defaultPositionWarningLevel = Length.FromMetres(5);
        private readonly Angle defaultAngularWarningLevel = new Angle(5);
        private readonly Speed defaultVelocityWarningLevel = new Speed(5);
        
        /// <summary>
        /// VelocityWarningLevel and AutoModeEnabled are not assigned here, so they keep their type
        /// defaults until XML or a copy sets them.
        /// </summary>
        public LodestarSystemConfig()
        {
            CommandsEnabled = false;
            UseMessageTime = true;
            AutoPositionSwitchDepthThreshold = new Length(defaultAutoSwitchDepth);
            PositionWarningLevel = defaultPositionWarningLevel;
            DepthWarningLevel = new Length(defaultPositionWarningLevel);
            HeadingWarningLevel = new Angle(defaultAngularWarningLevel);
            AttitudeWarningLevel = new Angle(defaultAngularWarningLevel);
            Geodetic2dCRS = Geodetics.GeodeticConstants.WGS84Geo2DCrsCode;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public LodestarSystemConfig(LodestarSystemConfig other)
        {
            // other must not be null. The Length and Angle settings are rebuilt through their
            // constructors, while VelocityWarningLevel and the simple values are assigned
            // directly.
            CommandsEnabled = other.CommandsEnabled;
            AutoModeEnabled = other.AutoModeEnabled;
            AutoPositionSwitchDepthThreshold = new Length(other.AutoPositionSwitchDepthThreshold);
            PositionWarningLevel = new Length(other.PositionWarningLevel);
            DepthWarningLevel = new Length(other.DepthWarningLevel);
            HeadingWarningLevel = new Angle(other.HeadingWarningLevel);
            AttitudeWarningLevel = new Angle(other.AttitudeWarningLevel);
            VelocityWarningLevel = other.VelocityWarningLevel;
            Geodetic2dCRS = other.Geodetic2dCRS;
            UseMessageTime = other.UseMessageTime;
        }

        #region Configuration settings

        public bool CommandsEnabled { get; set; }

        public int Geodetic2dCRS { get; set; }

        public bool UseMessageTime { get; set; }

        public bool AutoModeEnabled { get; set; }

        public Length AutoPositionSwitchDepthThreshold { get; set; }

        public Length PositionWarningLevel { get; set; }

        public Length DepthWarningLevel { get; set; }

        public Angle AttitudeWarningLevel { get; set; }

        public Angle HeadingWarningLevel { get; set; }

        public Speed VelocityWarningLevel { get; set; }

        #endregion

        /// <summary>
        /// Explicit conversion from an XML element to a configuration object
        /// </summary>
        /// <param name="element">xml element</param>
        /// <returns>configuration object</returns>
        public static explicit operator LodestarSystemConfig(XElement element)
        {
            // Null input yields null. Any exception while reading also yields null rather than a
            // partly filled object.
            if (element == null) return null;
            try
            {
                var e = new LodestarSystemConfig();
                e.FromXElement(element);
                return e;
            }
            catch
            {
                return null;
            }
        }

        #region Implementation of IXSerializable


        public XElement ToXElement(XName name)
        {
            var elem = new XElement(name);
            elem.Add(new XElement("CommandsEnabled", CommandsEnabled));
            // UseMessageTime is written only inside AutoMode, next to the IsEnabled attribute and
            // the Threshold element.
            elem.Add(new XElement("AutoMode",
                                    new XAttribute("IsEnabled", AutoModeEnabled),
                                    new XElement("UseMessageTime", UseMessageTime),
                                    AutoPositionSwitchDepthThreshold.ToXElement("Threshold")));
            elem.Add(new XElement("WarningLevels",
                            PositionWarningLevel.ToXElement("Position"),
                            DepthWarningLevel.ToXElement("Depth"),
                            AttitudeWarningLevel.ToXElement("Attitude"),
                            HeadingWarningLevel.ToXElement("Heading"),
                            VelocityWarningLevel.ToXElement("Velocity")
                ));
            elem.Add(new XElement("CrsCode", Geodetic2dCRS));
            return elem;
        }

        public void FromXElement(XElement element)
        {
            if (element == null) return;
            // Casting a missing element to bool? yields null, so the ?? keeps the current value. A
            // present but malformed value throws, which the explicit operator turns into null.
            CommandsEnabled = (bool?)element.Element("CommandsEnabled") ?? CommandsEnabled;
            // UseMessageTime is read from the top level, and from AutoMode where ToXElement writes it.
            UseMessageTime = (bool?)element.Element("UseMessageTime") ?? UseMessageTime;

            // Accepts either the full config element or an AutoMode element passed in directly.
            var autoModeElem = element.Name == "AutoMode" ? element : element.Element("AutoMode");
            if (autoModeElem != null)
            {
                // Unlike the other settings, a missing IsEnabled attribute falls back to false
                // instead of keeping the current value.
                AutoModeEnabled = autoModeElem.GetAttributeValue("IsEnabled", false);
                UseMessageTime = (bool?)autoModeElem.Element("UseMessageTime") ?? UseMessageTime;
                // A missing Threshold falls back to the 20 m default.
                AutoPositionSwitchDepthThreshold = new Length(autoModeElem.Element("Threshold"), defaultAutoSwitchDepth);
            }

            var warningLevelsElem = element.Name == "WarningLevels" ? element : element.Element("WarningLevels");
            if (warningLevelsElem != null)
            {
                // Every warning level is replaced whenever the block is present; only Velocity
                // names an explicit fallback.
                PositionWarningLevel = new Length(warningLevelsElem.Element("Position"));
                DepthWarningLevel = new Length(warningLevelsElem.Element("Depth"));
                HeadingWarningLevel = new Angle(warningLevelsElem.Element("Heading"));
                AttitudeWarningLevel = new Angle(warningLevelsElem.Element("Attitude"));
                VelocityWarningLevel = new Speed(warningLevelsElem.Element("Velocity"), defaultVelocityWarningLevel);
            }
            // Unlike the other top-level settings, a missing CrsCode resets to the WGS84 code
            // instead of keeping the current value.
            Geodetic2dCRS = (int?)element.Element("CrsCode") ?? Geodetics.GeodeticConstants.WGS84Geo2DCrsCode;
        }

        #endregion


        #region Implementation of IEquatable

        public bool Equals(LodestarSystemConfig other)
        {
            if (other == null) return false;
            // Two configs are equal when all ten settings match, with units compared through their
            // Equals methods.
            if (ReferenceEquals(this, other)) return true;

            return CommandsEnabled == other.CommandsEnabled
                      && Geodetic2dCRS == other.Geodetic2dCRS
                      && UseMessageTime == other.UseMessageTime
                      && AutoModeEnabled == other.AutoModeEnabled
                      && AutoPositionSwitchDepthThreshold.Equals(other.AutoPositionSwitchDepthThreshold)
                      && PositionWarningLevel.Equals(other.PositionWarningLevel)
                      && DepthWarningLevel.Equals(other.DepthWarningLevel)
                      && AttitudeWarningLevel.Equals(other.AttitudeWarningLevel)
                      && HeadingWarningLevel.Equals(other.HeadingWarningLevel)
                      && VelocityWarningLevel.Equals(other.VelocityWarningLevel);
        }

        #endregion

    }
}
