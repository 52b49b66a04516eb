/*
 * Describes how map text is drawn: foreground color, font family, size, style, weight, stretch and
 * rotation. Each Foreground assignment swaps in a new Lazy brush, which is created and frozen on
 * the first read of ForegroundBrush. FromXElement reads back what ToXElement writes, turning font
 * strings into values with WPF type converters and keeping the current size, rotation and font
 * values when their elements are missing. Equality allows small differences in size and rotation.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Gis.Symbology
{
    internal class TextStyle : IEquatable<TextStyle>
    {
        #region Constants

        public const double MinFontSize = 4;
        public const double MaxFontSize = 24;

        #endregion

        #region Symbol Properties

        /// <summary>
        /// These static defaults are shared by every instance, so default styles reuse one
        /// FontFamily object.
        /// </summary>
        private static readonly FontFamily DefaultFontFamily = new FontFamily("Tahoma");
        private static readonly Color DefaultBrush = Colors.Blue;
        private static readonly double DefaultFontSize = 11.0;
        private static readonly FontStyle DefaultFontStyle = FontStyles.Normal;
        private static readonly FontStretch DefaultFontStretch = FontStretches.Normal;
        private static readonly FontWeight DefaultFontWeight = FontWeights.Normal;

        #endregion

        #region Private variables

        private Color _foreground;
        private Lazy<SolidColorBrush> _lazyForegroundBrush;

        #endregion

        #region Constructors

        /// <summary>
        /// Rotation is not set here, so it starts at 0.
        /// </summary>
        public TextStyle()
        {
            // Setting Foreground creates the Lazy brush; ForegroundBrush would throw on a null
            // Lazy otherwise.
            Foreground = DefaultBrush;
            FontSize = DefaultFontSize;
            FontFamily = DefaultFontFamily;
            FontStyle = DefaultFontStyle;
            FontStretch = DefaultFontStretch;
            FontWeight = DefaultFontWeight;
        }

        public TextStyle(Color color) :
            this()
        {
            Foreground = color;
        }

        /// <summary>
        /// Font objects are copied as references, while Foreground goes through its setter so the
        /// copy gets its own brush.
        /// </summary>
        public TextStyle(TextStyle other)
        {
            Foreground = other.Foreground;
            FontSize = other.FontSize;
            FontFamily = other.FontFamily;
            FontStyle = other.FontStyle;
            FontStretch = other.FontStretch;
            FontWeight = other.FontWeight;
            Rotation = other.Rotation;
        }

        #endregion

        #region Overrides

        #region Xml Serialization
        /// <summary>
        /// Font values are written as their ToString text so that the converters in FromXElement
        /// can parse them back.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            return new XElement(name,
                                // Foreground
                                Foreground.ToXElement("Foreground"),
                                // Font Size
                                new XElement("FontSize", FontSize),
                                // Font Rotation
                                new XElement("Rotation", Rotation),
                                // Font Style
                                new XElement("FontStyle", FontStyle.ToString()),
                                // Font Weight
                                new XElement("FontWeight", FontWeight.ToString()),
                                // Font Family
                                new XElement("FontFamily", FontFamily.ToString()),
                                // Font Stretche (Condensed, Expanded, etc.)
                                new XElement("FontStretch", FontStretch.ToString())
                );
        }

        public virtual void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // Size and rotation keep their current values when their elements are absent, because
            // the double? cast yields null.
            Foreground = element.Element("Foreground").FromXElement(Foreground);
            FontSize = (double?)element.Element("FontSize") ?? FontSize;
            Rotation = (double?)element.Element("Rotation") ?? Rotation;

            // Each font element is applied only when present; text the converter does not
            // recognise throws instead of falling back to the current value.
            var fontFamilyElement = element.Element("FontFamily");
            if (fontFamilyElement != null)
            {
                FontFamily = new FontFamily((string)fontFamilyElement);
            }

            var fontStyleElement = element.Element("FontStyle");
            if (fontStyleElement != null)
            {
                FontStyle = GetFontStyle((string)fontStyleElement);
            }

            var fontWeightElement = element.Element("FontWeight");
            if (fontWeightElement != null)
            {
                FontWeight = GetFontWeight((string)fontWeightElement);
            }

            var fontStretchElement = element.Element("FontStretch");
            if (fontStretchElement != null)
            {
                FontStretch = GetFontStretch((string)fontStretchElement);
            }
        }

        /// <summary>
        /// Each helper creates a new converter on every call and casts its result to the target
        /// type.
        /// </summary>
        private FontStyle GetFontStyle(string fontStyleString)
        {
            var converter = new FontStyleConverter();
            return (FontStyle)converter.ConvertFrom(fontStyleString);
        }
        private FontWeight GetFontWeight(string fontWeightString)
        {
            var converter = new FontWeightConverter();
            return  (FontWeight)converter.ConvertFrom(fontWeightString);
        }
        private FontStretch GetFontStretch(string fontStretchString)
        {
            var converter = new FontStretchConverter();
            return (FontStretch)converter.ConvertFrom(fontStretchString);
        }
        #endregion
        #endregion

        #region IEquatable<TextStyle> members

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(TextStyle other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // FontSize and Rotation go through EQ with Epsilon values 0.1 and 0.001 rather than
            // ==, font family and foreground use object.Equals, and the rest use ==.
            return other.FontStyle == FontStyle
                   && Equals(other.FontFamily, FontFamily)
                   && FontSize.EQ(other.FontSize, (RealExtensions.Epsilon)0.1)
                   && other.FontStretch == FontStretch
                   && other.FontWeight == FontWeight
                   && Rotation.EQ(other.Rotation, (RealExtensions.Epsilon)0.001)
                   && Equals(other.Foreground, Foreground);
        }

        #endregion

        public Color Foreground
        {
            get { return _foreground; }
            set
            {
                _foreground = value;
                // Replacing the Lazy discards any brush made for the old color.
                _lazyForegroundBrush = new Lazy<SolidColorBrush>(CreateForegroundBrush);
            }
        }

        private SolidColorBrush CreateForegroundBrush()
        {
            var brush = new SolidColorBrush(_foreground);
            brush.Freeze();
            return brush;
        }

        public SolidColorBrush ForegroundBrush
        {
            get { return _lazyForegroundBrush.Value; }
        }

        public double FontSize { get; set; }

        /// <summary>
        /// A new Typeface is built from the four font properties on every read.
        /// </summary>
        public Typeface Typeface { get { return new Typeface(FontFamily, FontStyle, FontWeight, FontStretch); } }
        public FontStyle FontStyle { get; set; }
        public FontWeight FontWeight { get; set; }
        public double Rotation { get; set; }
        public FontFamily FontFamily { get; set; }
        public FontStretch FontStretch { get; set; }
    }
}
