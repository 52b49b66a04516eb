/*
 * Holds the aiding settings: a master enable switch, the velocity aiding choice and four nested
 * sub-configs. It supports deep copying, an XML round trip and value equality, and LodestarAiding
 * stores a copy of it and hands each nested config to the matching sub-component.
 */
using System;
using System.Xml.Linq;
using static ElleVo.Common.Extensions.XLinq;

namespace ElleVo.IO.Lodestar.Models
{
    internal class LodestarAidingConfig : IEquatable<LodestarAidingConfig>
    {
        /// <summary>
        /// Defaults leave aiding disabled with velocity aiding Off.
        /// </summary>
        public LodestarAidingConfig()
        {
            IsEnabled = false;
            VelocityAidingOption = VelocityAidingOption.Off;
            ElevationAidingConfig = new ElevationAidingConfig();
            ZdaOutputConfig = new ZdaOutputConfig();
            SwitchingConfig = new PositionAidingSwitchingConfig();
            SvsAidingConfig = new SvsAidingConfig();
        }

        /// <summary>
        /// Deep copy through each nested type's copy constructor, so the new object shares no
        /// nested instance with other; other must not be null.
        /// </summary>
        public LodestarAidingConfig(LodestarAidingConfig other)
        {
            IsEnabled = other.IsEnabled;
            VelocityAidingOption = other.VelocityAidingOption;
            SwitchingConfig = new PositionAidingSwitchingConfig(other.SwitchingConfig);
            ElevationAidingConfig = new ElevationAidingConfig(other.ElevationAidingConfig);
            ZdaOutputConfig = new ZdaOutputConfig(other.ZdaOutputConfig);
            SvsAidingConfig = new SvsAidingConfig(other.SvsAidingConfig);
        }

        /// <summary>
        /// Returns null both for a null element and when parsing throws, so a caller cannot tell
        /// the two cases apart.
        /// </summary>
        public static explicit operator LodestarAidingConfig(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            try
            {
                LodestarAidingConfig config = new LodestarAidingConfig();
                config.FromXElement(element);
                return config;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// VelocityAidingOption is written as the enum's name text.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("IsEnabled", IsEnabled),
                new XElement("VelocityAidingOption", VelocityAidingOption),

                SwitchingConfig.ToXElement("SwitchingConfig"),

                SvsAidingConfig.ToXElement("SvsAidingConfig"),

                ElevationAidingConfig.ToXElement("ElevationAidingConfig"),

                ZdaOutputConfig.ToXElement("ZdaOutputConfig")
            );
        }

        /// <summary>
        /// A missing IsEnabled keeps the current value, while VelocityAidingOption is read with Off
        /// passed as its fallback. Nested configs are loaded in place, because their properties
        /// have no setters.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;
            SwitchingConfig.FromXElement(element.Element("SwitchingConfig"));
            VelocityAidingOption = element.GetElementValue<VelocityAidingOption>("VelocityAidingOption", VelocityAidingOption.Off);

            ElevationAidingConfig.FromXElement(element.Element("ElevationAidingConfig"));
            SvsAidingConfig.FromXElement(element.Element("SvsAidingConfig"));
            ZdaOutputConfig.FromXElement(element.Element("ZdaOutputConfig"));
        }

        public bool IsEnabled { get; set; }

        public VelocityAidingOption VelocityAidingOption { get; set; }

        /// <summary>
        /// Getter-only, so the nested instances last as long as this object and are only ever
        /// changed in place.
        /// </summary>
        public PositionAidingSwitchingConfig SwitchingConfig { get; }

        public ElevationAidingConfig ElevationAidingConfig { get; }

        public ZdaOutputConfig ZdaOutputConfig { get; }

        public SvsAidingConfig SvsAidingConfig { get; }

        /// <summary>
        /// Two configs are equal only when all six settings match, with the nested configs compared
        /// through their own Equals.
        /// </summary>
        public bool Equals(LodestarAidingConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return
                IsEnabled == other.IsEnabled &&
                SvsAidingConfig.Equals(other.SvsAidingConfig) &&
                SwitchingConfig.Equals(other.SwitchingConfig) &&
                ElevationAidingConfig.Equals(other.ElevationAidingConfig) &&
                VelocityAidingOption == other.VelocityAidingOption &&
                ZdaOutputConfig.Equals(other.ZdaOutputConfig);
        }
    }
}
