/*
 * Holds the settings for one position aiding section: whether it is enabled, the aiding method,
 * the section it belongs to and a 2D geographic provider config. Like the elevation config, it can
 * be deep-copied, compared and round-tripped through XML. The provider config is stored under the
 * element name "SurfaceGeographic2DProviderConfig" rather than its property name, so ToXElement
 * and FromXElement must keep using that same literal.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.IO.Lodestar.Models
{
    internal class PositionAidingConfig : IEquatable<PositionAidingConfig>
    {
        public PositionAidingConfig(PositionAidingSection section)
        {
            // New configs start enabled with the navigation-system method for the given section.
            IsEnabled = true;
            PositionAidingSection = section;
            AidingMethodType = PositionAidingMethodType.NavSystem;
            Geographic2DProviderConfig = new Geographic2DProviderConfig();
        }

        public PositionAidingConfig(PositionAidingConfig other)
        {
            IsEnabled = other.IsEnabled;
            AidingMethodType = other.AidingMethodType;
            // The provider config is copied into a new object so the two configs never share it.
            Geographic2DProviderConfig = new Geographic2DProviderConfig(other.Geographic2DProviderConfig);
            PositionAidingSection = other.PositionAidingSection;
        }

        public static explicit operator PositionAidingConfig(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            try
            {
                // The section is read first because the constructor requires it; FromXElement then
                // reads it again, falling back to the current section.
                PositionAidingConfig positionAidingConfig = new PositionAidingConfig(element.GetElementValue<PositionAidingSection>(nameof(PositionAidingSection)));
                positionAidingConfig.FromXElement(element);
                return positionAidingConfig;
            }
            catch
            {
                return null;
            }
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement(nameof(IsEnabled), IsEnabled),
                new XElement(nameof(AidingMethodType), AidingMethodType),
                Geographic2DProviderConfig.ToXElement("SurfaceGeographic2DProviderConfig"),
                new XElement(nameof(PositionAidingSection), PositionAidingSection)
            );
        }

        public void FromXElement(XElement element)
        {
            if (element == null) return;
            // A missing IsEnabled element falls back to true, as in the constructor.
            IsEnabled = ((bool?)element.Element(nameof(IsEnabled))).GetValueOrDefault(true);
            AidingMethodType = element.GetElementValue(nameof(AidingMethodType), AidingMethodType);
            Geographic2DProviderConfig.FromXElement(element.Element("SurfaceGeographic2DProviderConfig"));
            // The current section is passed as the fallback, so XML without a section keeps the
            // one set at construction.
            PositionAidingSection = element.GetElementValue(nameof(PositionAidingSection), PositionAidingSection);
        }

        public bool IsEnabled { get; set; }
        public PositionAidingMethodType AidingMethodType { get; set; }
        public PositionAidingSection PositionAidingSection { get; set; }
        public Geographic2DProviderConfig Geographic2DProviderConfig { get; private set; }

        /// <summary>
        /// Equal only when method, enabled flag, section and provider config all match; null is
        /// never equal.
        /// </summary>
        public bool Equals(PositionAidingConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return AidingMethodType == other.AidingMethodType
                   && IsEnabled == other.IsEnabled
                   && PositionAidingSection == other.PositionAidingSection
                   && Geographic2DProviderConfig.Equals(other.Geographic2DProviderConfig);
        }
    }
}
