/*
 * Holds the settings of one WMS map layer, reads them from XML, writes them back and compares them
 * by value. Create starts from the constructor defaults, then reads the layer element and then its
 * optional Config child through FromXElement. In FromXElement a missing child element keeps the
 * current value, so each pass only overrides what it names. ToXElement writes the same element
 * names FromXElement reads, after the base class's own elements.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Gis.Layers;
using System.Linq;
using ElleVo.Common.Time;

namespace ElleVo.Gis.Wms.Models
{
    internal class WmsLayerConfig : GisLayerConfig, IEquatable<WmsLayerConfig>
    {
        /// <summary>
        /// Values in Config win over those on the layer element itself: with WmsUrl "a" on the
        /// element and "b" in Config, the result holds "b".
        /// </summary>
        public static WmsLayerConfig Create(XElement element)
        {
            WmsLayerConfig config = new WmsLayerConfig();
            config.FromXElement(element);

            var configElement = element.Element("Config");
            if (configElement != null)
            {
                config.FromXElement(configElement);
            }

            return config;
        }

        public WmsLayerConfig()
        {
            Id = Guid.NewGuid();
            RefreshInterval = TimeSpan.FromMinutes(10);
            Transparent = true;
            RequestTimeOut = TimeSpan.FromSeconds(30);
            RefreshInterval = Constants.Never;
            LayerInfo = new LayerInfo();
            FormatOptions = Array.Empty<string>();
        }

        /// <summary>
        /// Does not run the parameterless constructor, so every WMS field comes from other.
        /// LayerInfo and the FormatOptions array are new instances, so editing the copy leaves
        /// other untouched.
        /// </summary>
        public WmsLayerConfig(WmsLayerConfig other) : base(other)
        {
            WmsUrl = other.WmsUrl;
            MapFormat = other.MapFormat;
            Transparent = other.Transparent;
            RequestTimeOut = other.RequestTimeOut;
            AutoRefresh = other.AutoRefresh;
            RefreshInterval = other.RefreshInterval;
            LayerInfo = new LayerInfo(other.LayerInfo);
            FormatOptions = other.FormatOptions.ToArray();
        }

        public override void FromXElement(XElement element)
        {
            base.FromXElement(element);

            // Each read falls back to the current value when the child element is absent, which is
            // what lets Create apply two passes. A present but malformed value makes the explicit
            // cast throw.
            WmsUrl = (string)element.Element("WmsUrl") ?? WmsUrl;
            MapFormat = (string)element.Element("MapFormat") ?? MapFormat;
            FormatOptions = element.Element("FormatOptions")?.StringArrayFromXElement() ?? FormatOptions;
            Transparent = (bool?)element.Element("Transparent") ?? Transparent;
            RequestTimeOut = (TimeSpan?)element.Element("RequestTimeOut") ?? RequestTimeOut;
            AutoRefresh = (bool?)element.Element("AutoRefresh") ?? AutoRefresh;
            RefreshInterval = (TimeSpan?)element.Element("RefreshInterval") ?? RefreshInterval;
            LayerInfo = LayerInfo.Create(element.Element("LayerInfo")) ?? LayerInfo;
            // HorizontalCrsId is read only when CrsId is still 0 after the base read, so a nonzero
            // CrsId always takes precedence.
            if (CrsId == 0)
            {
                CrsId = (int?)element.Element("HorizontalCrsId") ?? CrsId;
            }
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);

            // Options that are empty or only whitespace are dropped when writing, so reading the
            // result back can give fewer FormatOptions than were held.
            element.Add(
                new XElement("WmsUrl", WmsUrl),
                new XElement("MapFormat", MapFormat),
                FormatOptions.Where(i => !String.IsNullOrWhiteSpace(i))
                    .ToXElement("FormatOptions"),
                new XElement("Transparent", Transparent),
                new XElement("RequestTimeOut", RequestTimeOut),
                new XElement("AutoRefresh", AutoRefresh),
                new XElement("RefreshInterval", RefreshInterval));

            // LayerInfo is written only when set. On reading, the ?? keeps the current LayerInfo
            // whenever LayerInfo.Create returns null.
            if (LayerInfo != null)
            {
                element.Add(LayerInfo.ToXElement("LayerInfo"));
            }
            return element;
        }

        public string WmsUrl { get; set; }
        public string MapFormat { get; set; }
        public TimeSpan RequestTimeOut { get; set; }

        public bool Transparent { get; set; }
        public bool AutoRefresh { get; set; }

        public TimeSpan RefreshInterval { get; set; }

        public string[] FormatOptions { get; set; }

        public LayerInfo LayerInfo { get; set; }

        public bool Equals(WmsLayerConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // FormatOptions are compared element by element in order, so the same options in a
            // different order make two configs unequal.
            return base.Equals(other)
                   && WmsUrl == other.WmsUrl
                   && MapFormat == other.MapFormat
                   && RequestTimeOut.Equals(other.RequestTimeOut)
                   && Transparent == other.Transparent
                   && AutoRefresh == other.AutoRefresh
                   && RefreshInterval.Equals(other.RefreshInterval)
                   && FormatOptions.SequenceEqual(other.FormatOptions)
                   && LayerInfo.Equals(other.LayerInfo);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact runtime types must match, so an instance of a derived class never equals a
            // plain WmsLayerConfig through this overload.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((WmsLayerConfig)obj);
        }
    }
}
