/*
 * Configuration for a CSV layer. It adds a file name to the base GIS layer settings and sets the
 * default opacity to 0.6. Both values are written as XML child elements, and instances are
 * compared by base settings, file name and opacity. Create builds a default instance and then
 * overlays the values read from an element.
 */
namespace ElleVo.Gis.CsvLayer
{
    using ElleVo.Gis.Layers;
    using System;
    using System.Xml.Linq;

    internal class CsvLayerConfig : GisLayerConfig, IEquatable<CsvLayerConfig>
    {
        private const double DefaultOpacity = 0.6;

        public static CsvLayerConfig Create(XElement element)
        {
            CsvLayerConfig config = new CsvLayerConfig();
            config.FromXElement(element);

            return config;
        }

        public CsvLayerConfig()
        {
            this.FileName = string.Empty;
            this.Opacity = DefaultOpacity;
        }

        public CsvLayerConfig(CsvLayerConfig other)
            : base(other)
        {
            // Only FileName is copied here; the other settings come from the base copy
            // constructor.
            this.FileName = other.FileName;
        }

        public override XElement ToXElement(XName name)
        {
            XElement element = base.ToXElement(name);
            element.Add(
                new XElement("FileName", this.FileName),
                new XElement("Opacity", this.Opacity)
                );

            return element;
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            base.FromXElement(element);

            // A missing element keeps the current value, so a partial element leaves defaults such
            // as the empty file name and 0.6 opacity in place. A non-numeric Opacity element makes
            // the double? conversion throw FormatException.
            this.FileName = (string)element.Element("FileName") ?? this.FileName;
            this.Opacity = (double?)element.Element("Opacity") ?? this.Opacity;
        }

        public string FileName { get; set; }

        public bool Equals(CsvLayerConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            if (base.Equals(other)
                && this.FileName == other.FileName)
            {
                // Opacity is compared with exact double equality, so two values that differ only
                // in the last digit count as different.
                return this.Opacity.Equals(other.Opacity);
            }

            return false;
        }
    }
}
