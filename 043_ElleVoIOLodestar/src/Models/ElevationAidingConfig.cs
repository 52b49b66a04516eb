/*
 * Holds the settings for elevation aiding: whether it is on, which aiding method to use, a config
 * for a subsea and for a surface elevation provider, and which of the two sources is active. It
 * can be deep-copied, compared field by field, and written to or read from XML. The XML child
 * element names are the property names, so renaming a property changes the stored format.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.IO.Lodestar.Models
{
    internal class ElevationAidingConfig : IEquatable<ElevationAidingConfig>
    {
        public ElevationAidingConfig()
        {
            // New configs start enabled with the navigation-system method, and ActiveSource keeps
            // its enum default.
            IsEnabled = true;
            AidingMethodType = PressureDepthAidingMethodType.NavSystem;
            SubseaElevationProviderConfig = new ElevationProviderConfig();
            SurfaceElevationProviderConfig = new ElevationProviderConfig();
        }

        public ElevationAidingConfig(ElevationAidingConfig other)
        {
            IsEnabled = other.IsEnabled;
            AidingMethodType = other.AidingMethodType;
            // The provider configs are copied into new objects, so editing the copy never changes
            // the source's provider settings.
            SubseaElevationProviderConfig = new ElevationProviderConfig(other.SubseaElevationProviderConfig);
            SurfaceElevationProviderConfig = new ElevationProviderConfig(other.SurfaceElevationProviderConfig);
            ActiveSource = other.ActiveSource;
        }

        public static explicit operator ElevationAidingConfig(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            // Any exception while reading the XML yields null instead of propagating, so callers
            // must check the result.
            try
            {
                ElevationAidingConfig elevationAidingConfig = new ElevationAidingConfig();
                elevationAidingConfig.FromXElement(element);
                return elevationAidingConfig;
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
                SubseaElevationProviderConfig.ToXElement(nameof(SubseaElevationProviderConfig)),
                SurfaceElevationProviderConfig.ToXElement(nameof(SurfaceElevationProviderConfig)),
                new XElement(nameof(ActiveSource), ActiveSource)
            );
        }

        public void FromXElement(XElement element)
        {
            if (element == null) return;
            // A missing IsEnabled element casts to null and falls back to true, matching the
            // constructor default.
            IsEnabled = ((bool?)element.Element(nameof(IsEnabled))).GetValueOrDefault(true);
            // The current value is passed as the fallback, so an absent element leaves the
            // property unchanged.
            AidingMethodType = element.GetElementValue(nameof(AidingMethodType), AidingMethodType);
            // The provider configs are get-only, so they are updated in place from their child
            // elements.
            SubseaElevationProviderConfig.FromXElement(element.Element(nameof(SubseaElevationProviderConfig)));
            SurfaceElevationProviderConfig.FromXElement(element.Element(nameof(SurfaceElevationProviderConfig)));
            ActiveSource = element.GetElementValue(nameof(ActiveSource), ActiveSource);
        }
        public bool IsEnabled { get; set; }

        public PressureDepthAidingMethodType AidingMethodType { get; set; }

        public ElevationProviderConfig SubseaElevationProviderConfig { get; }

        public ElevationProviderConfig SurfaceElevationProviderConfig { get; }

        public ElevationSource ActiveSource { get; set; }

        /// <summary>
        /// Two configs are equal only when all five settings match, with the provider configs
        /// compared by their own Equals; null is never equal.
        /// </summary>
        public bool Equals(ElevationAidingConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return AidingMethodType == other.AidingMethodType
                   && IsEnabled == other.IsEnabled
                   && SubseaElevationProviderConfig.Equals(other.SubseaElevationProviderConfig)
                   && SurfaceElevationProviderConfig.Equals(other.SurfaceElevationProviderConfig)
                   && ActiveSource == other.ActiveSource;
        }
    }
}
