/*
 * Layer settings that add a file name to the base GIS layer settings, with XML round-tripping,
 * copying and value equality.
 */
using ElleVo.Gis.Layers;
using System;
using System.Xml.Linq;

namespace ElleVo.Gis.NavLab
{
    internal class NavLabLayerConfig : GisLayerConfig, IEquatable<NavLabLayerConfig>
    {
        public static NavLabLayerConfig Create(XElement element)
        {
            NavLabLayerConfig config = new NavLabLayerConfig();
            config.FromXElement(element);
            return config;
        }

        public NavLabLayerConfig()
        {
            FileName = string.Empty;
            // New configs start with an empty file name and an opacity of 0.6.
            Opacity = DefaultOpacity;
        }

        public NavLabLayerConfig(NavLabLayerConfig other) : base(other)
        {
            // The base constructor copies the shared settings; only FileName is copied here.
            FileName = other.FileName;
        }

        public override XElement ToXElement(XName name)
        {
            XElement element = base.ToXElement(name);

            element.Add(new XElement(nameof(FileName), FileName));

            return element;
        }
        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            base.FromXElement(element);

            // A missing FileName element keeps the current value, and a null element leaves all
            // settings untouched.
            FileName = (string)element.Element(nameof(FileName)) ?? FileName;
        }

        public string FileName { get; set; }
        public bool Equals(NavLabLayerConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (this == other)
            {
                return true;
            }
            // Equal only when the base settings match and the file names match ordinally, case
            // included.
            return base.Equals(other) 
                && FileName == other.FileName;
        }

        public const double DefaultOpacity = 0.6;
    }
}
