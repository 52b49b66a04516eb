using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.Common.Coordinates
{
    /// <summary>
    /// Base of every coordinate kind. Holds the EPSG code of the reference system the values are
    /// in (0 when unknown) and the XML and clipboard round trip shared by all kinds.
    /// </summary>
    [DataContract]
    public abstract class Coordinate
    {
        [DataMember(Name = "CrsCode")]
        public int CrsCode { get; set; }

        public abstract double GetXValue();

        public abstract double GetYValue();

        public abstract double GetZValue();

        public abstract XElement ToXElement(XName name);

        /// <summary>
        /// Puts the coordinate on the clipboard as XML named after its type, so FromClipboard can
        /// tell the kind back.
        /// </summary>
        public void ToClipboard()
        {
            Clipboard.SetText(ToXElement(GetType().Name).ToString());
        }

        /// <summary>
        /// Reads a coordinate that ToClipboard wrote. Returns null when the clipboard holds no
        /// text, text that is not XML, or XML of no known coordinate kind.
        /// </summary>
        public static Coordinate FromClipboard()
        {
            try
            {
                if (!Clipboard.ContainsText())
                {
                    return null;
                }

                return FromXElement(XElement.Parse(Clipboard.GetText()));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the coordinate kind named by the element; null for an unknown name.
        /// </summary>
        public static Coordinate FromXElement(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            switch (element.Name.LocalName)
            {
                case nameof(Geographic3D):
                    return new Geographic3D(element);
                case nameof(Geographic2D):
                    return new Geographic2D(element);
                case nameof(Projected3D):
                    return new Projected3D(element);
                case nameof(Projected2D):
                    return new Projected2D(element);
                case nameof(Vertical1D):
                    return new Vertical1D(element);
                case nameof(Geocentric):
                    return new Geocentric(element);
                case nameof(Engineering3D):
                    return new Engineering3D(element);
                default:
                    return null;
            }
        }
    }
}
