/*
 * Holds the saved settings of a raster layer: the base layer settings, an image file path and an
 * optional palette color to make transparent. It reads and writes these settings as XML and can
 * copy itself. It compares by value, so GeoTiffLayer can skip reloading when nothing changed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Gis.Layers;

namespace ElleVo.Gis.GeoTiff
{
    internal class GeoTiffLayerConfig : GisLayerConfig, IEquatable<GeoTiffLayerConfig>
    {
        /// <summary>
        /// Must stay in step with the extensions that GeoTiffLayer can decode and map to a world
        /// file name.
        /// </summary>
        public static IEnumerable<string> SupportedFileExtensions
        {
            get
            {
                yield return ".tif";
                yield return ".tiff";
                yield return ".jpg";
                yield return ".png";
                yield return ".gif";
            }
        }

        /// <summary>
        /// File dialog filter in the description|patterns form, listing the same extensions as
        /// above.
        /// </summary>
        public static string SupportedFilesFilter => "Raster Image Files (*.tif;*.tiff;*.jpg;*.png;*.gif)|*.tif;*.tiff;*.jpg;*.png;*.gif";

        public static GeoTiffLayerConfig Create(XElement element)
        {
            var config = new GeoTiffLayerConfig();
            config.FromXElement(element);

            // Values in a nested Config element are read second and so override those on the
            // element itself; missing values keep what was read before.
            var configElement = element.Element("Config");
            if (configElement != null)
            {
                config.FromXElement(configElement);
            }

            return config;
        }

        public GeoTiffLayerConfig()
        {
            Id = Guid.NewGuid();
            Name = string.Empty;
            FileName = string.Empty;
            // Colors.Transparent stands for no transparency mask when the image is loaded.
            TransparencyMask = Colors.Transparent;
        }

        public GeoTiffLayerConfig(GeoTiffLayerConfig other) : base(other)
        {
            FileName = other.FileName;
            TransparencyMask = other.TransparencyMask;
        }
        public override XElement ToXElement(XName name)
        {
            var layerElement = base.ToXElement(name);

            layerElement.Add(new XElement("FileName", FileName),
                             new XElement("TransparencyMask", TransparencyMask.ToColorString()));

            return layerElement;
        }
        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            base.FromXElement(element);

            // A missing FileName element keeps the current value instead of clearing it.
            FileName = (string)element.Element("FileName") ?? FileName;
            // The extension is called on the child element even when that element is absent, with
            // the current mask passed in.
            TransparencyMask = element.Element("TransparencyMask").FromColorString(TransparencyMask);
        }

        public string FileName
        {
            get; set;
        }

        public Color TransparencyMask
        {
            get; set;
        }

        public bool Equals(GeoTiffLayerConfig other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Base equality plus file name and mask. This is the overload that
            // GeoTiffLayer.UpdateConfig relies on to decide whether to reload.
            return base.Equals(other) &&
                   FileName == other.FileName &&
                   TransparencyMask == other.TransparencyMask;
        }
    }
}
