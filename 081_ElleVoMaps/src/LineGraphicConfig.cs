/*
 * Holds the display settings of a line graphic (visibility, scale range, opacity, colour,
 * thickness and dash pattern) and round-trips them through XML. ToXElement writes each setting as
 * a child element. FromXElement reads them back and keeps the current value for any missing one,
 * so calling it on a fresh instance fills gaps with the constructor defaults. Equals compares
 * every setting, with dash arrays compared element by element.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.Maps {
    public class LineGraphicConfig : IEquatable<LineGraphicConfig> {
        #region Construction

        public LineGraphicConfig() {
            MinimumScale = MapScaleDisplay.DefaultMinScale;
            MaximumScale = MapScaleDisplay.DefaultMaxScale;
            IsVisible = true;
            Opacity = 1.0;
            Color = Colors.Red;
            Thickness = 1.0;
            DashArray = DashStyles.Solid.Dashes.ToArray();
        }

        public LineGraphicConfig(LineGraphicConfig other) {
            MinimumScale = other.MinimumScale;
            MaximumScale = other.MaximumScale;
            IsVisible = other.IsVisible;
            Opacity = other.Opacity;
            Color = other.Color;
            Thickness = other.Thickness;
            // ToArray gives the copy its own array, so later changes to one instance's dash values
            // do not reach the other.
            DashArray = other.DashArray.ToArray();
        }

        #endregion

        #region Methods

        public virtual XElement ToXElement(XName name) {
            XElement element = new XElement(name,
                new XElement("IsVisible", IsVisible),
                new XElement("MinimumScale", MinimumScale),
                new XElement("MaximumScale", MaximumScale),
                new XElement("Opacity", Opacity),

                new XElement("Color", Color.ToColorString()),
                new XElement("Thickness", Thickness)
            );
            // A null DashArray writes no element, and reading such XML leaves the reader's current
            // dash pattern unchanged.
            if (DashArray != null) {
                element.Add(new XElement("DashArray", DashArray.ToCsvString(" ")));
            }
            return element;
        }

        public virtual void FromXElement(XElement element) {
            if (element == null)
                return;
            
            // Attribute values are read first, and the child elements read below override them
            // when both are present.
            IsVisible = (bool?)element.Attribute("IsVisible") ?? IsVisible;
            Opacity = (double?)element.Attribute("Opacity") ?? Opacity;

            // support for old Line element
            XElement lineElement = element.Element("Line");
            // Values from the legacy nested Line element are overwritten by top-level Color and
            // Thickness elements, because those are read later.
            if (lineElement != null) {
                Color = lineElement.Element("Color").FromColorString(Color);
                Thickness = (double?)lineElement.Element("Thickness") ?? Thickness;
            }
            
            IsVisible = (bool?)element.Element("IsVisible") ?? IsVisible;
            MinimumScale = (double?)element.Element("MinimumScale") ?? MinimumScale;
            MaximumScale = (double?)element.Element("MaximumScale") ?? MaximumScale;
            Opacity = (double?)element.Element("Opacity") ?? Opacity;

            Color = element.Element("Color").FromColorString(Color);
            Thickness = (double?)element.Element("Thickness") ?? Thickness;

            XElement dashElement = element.Element("DashArray");
            if (dashElement != null) {
                try {
                    // A null parse result keeps the current pattern, but a parse exception resets
                    // it to the solid pattern rather than keeping the previous one.
                    DashArray = dashElement.Value.DoubleArrayFromCsvString(' ') ?? DashArray;
                } catch {
                    DashArray = DashStyles.Solid.Dashes.ToArray();
                }
            }
        }

        #endregion

        #region Properties

        public bool IsVisible { get; set; }

        private double opacity;
        public double Opacity {
            get { return opacity; }
            // Every assignment goes through MathHelpers.Clamp with bounds 0.0 and 1.0, including
            // the ones made by the constructors and FromXElement.
            set { opacity = MathHelpers.Clamp(value, 0.0, 1.0); }
        }

        public double MinimumScale { get; set; }

        public double MaximumScale { get; set; }

        public Color Color { get; set; }

        public double Thickness { get; set; }

        public double[] DashArray { get; set; }

        #endregion

        #region Static Members

        public static IEnumerable<double> AvailableThicknesses {
            // A new array is built on each read, so a caller cannot alter the list other callers
            // see.
            get { return new[] { 1.0, 2.0, 3.0, 4.0, 5.0 }; }
        }

        #endregion

        #region IEquatable

        public bool Equals(LineGraphicConfig other) {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // do the checks
            bool retval = opacity.Equals(other.opacity) &&
                IsVisible == other.IsVisible &&
                MinimumScale.Equals(other.MinimumScale) &&
                MaximumScale.Equals(other.MaximumScale) &&
                Color == other.Color &&
                Thickness.Equals(other.Thickness) &&
                DashArray.SequenceEqual(other.DashArray);

            // The result is true only when all seven settings match; double.Equals treats two NaN
            // values as equal, and SequenceEqual compares dash arrays element by element.
            return retval;
        }

        #endregion

    }
}
