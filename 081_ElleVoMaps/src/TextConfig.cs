/*
 * Describes how a label is drawn: colour, font face, size, visibility and a scale range. Setting
 * Color also resets a lazily created brush, so Brush always matches the current colour. XML output
 * stores colour, size and visibility as attributes and the scale range as child elements. Equality
 * and hashing each use a fixed subset of the fields.
 */
using System;
using System.Windows.Media;                       // Color

using System.Xml.Linq;                            // XElement, XAttribute

using ElleVo.Common.Extensions;                 // ColorExtensions
using ElleVo.Common.Helpers;                    // MathHelpers

namespace ElleVo.Maps
{
    /// <summary>
    /// Contains the text configuration needed to display it.
    /// </summary>
    public class TextConfig : IEquatable<TextConfig>
    {
        /// <summary>
        /// Default initializes.
        /// </summary>
        public TextConfig() : this(Colors.Red) { }

        /// <summary>
        /// Property for what to visualize.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Starts at 10 from this initializer because no constructor sets Size; later assignments
        /// go through the Size setter and its Clamp call with bounds 3 and 100.
        /// </summary>
        private double size = 10;
        /// <summary>
        /// Replaced on every Color assignment; the brush itself is created only on the first read
        /// of Brush after that.
        /// </summary>
        private Lazy<SolidColorBrush> lazyBrush;
        private Color color;

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other"></param>
        public TextConfig(TextConfig other)
        {
            this.Typeface = other.Typeface;
            this.Color = other.Color;
            this.Size = other.Size;
            this.IsVisible = other.IsVisible;

            this.MinimumScale = other.MinimumScale;
            this.MaximumScale = other.MaximumScale;
        }

        /// <summary>
        /// IsVisible and Size keep their initializer values, true and 10.
        /// </summary>
        public TextConfig(Color color)
        {
            this.Typeface = new Typeface("Tahoma");
            this.Color = color;

            this.MinimumScale = MapScaleDisplay.DefaultMinScale;
            this.MaximumScale = MapScaleDisplay.DefaultMaxScale;

        }

        /// <summary>
        /// Copys the data from another instance.
        /// </summary>
        /// <param name="other"></param>
        public TextConfig AssignFrom(TextConfig other)
        {
            this.Typeface = other.Typeface;
            this.Color = other.Color;
            this.Size = other.Size;
            this.IsVisible = other.IsVisible;

            this.MinimumScale = other.MinimumScale;
            this.MaximumScale = other.MaximumScale;

            return this;
        }

        /// <summary>
        /// Serializes the text configuration.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public XElement ToXElement(XName name)
        {
            // Typeface is not written, so reading the XML back leaves the target's existing
            // Typeface in place.
            XElement element = new XElement(name,
                new XAttribute("Color", this.Color.ToColorString()),
                new XAttribute("Size", this.Size),
                new XAttribute("IsVisible", this.IsVisible),

                new XElement("MinimumScale", this.MinimumScale),
                new XElement("MaximumScale", this.MaximumScale)

            );
            return element;
        }

        /// <summary>
        /// Deserializes the text configuration.
        /// </summary>
        /// <param name="element"></param>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // Each value falls back to the current one when its attribute or element is missing.
            // Attribute versus element must match ToXElement; a value stored the other way is not
            // found and the current value is kept.
            this.Color = element.Attribute("Color").FromColorString(this.Color);
            // A Size that is present still passes through the setter, so it is clamped like any
            // other assignment.
            this.Size = (double?)element.Attribute("Size") ?? this.size;
            this.IsVisible = (bool?) element.Attribute("IsVisible") ?? this.IsVisible;

            this.MinimumScale = (double?) element.Element("MinimumScale") ?? this.MinimumScale;
            this.MaximumScale = (double?) element.Element("MaximumScale") ?? this.MaximumScale;
        }

        public Color Color
        {
            get => this.color;
            set
            {
                this.color = value;
                // The lambda reads this.Color when it first runs, which is still value, because
                // any later set installs a new Lazy.
                this.lazyBrush = new Lazy<SolidColorBrush>(() => new SolidColorBrush(this.Color));
            }
        }

        /// <summary>
        /// Every constructor assigns Color, so lazyBrush is set before Brush can be read.
        /// </summary>
        public SolidColorBrush Brush => this.lazyBrush.Value;

        public Typeface Typeface { get; set; }

        // The size of the text
        public double Size
        {
            get => this.size;
            set => this.size = MathHelpers.Clamp(value, 3, 100);
        }


        public double MinimumScale { get; set; }
        public double MaximumScale { get; set; }



        #region Equality comparison

        public bool Equals(TextConfig other)
        {
            if (ReferenceEquals(null, other))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Typeface is not compared, so configs that differ only in font count as equal.
            return
                size.Equals(other.size) &&
                this.IsVisible == other.IsVisible &&
                this.Color.Equals(other.Color) &&
                this.MinimumScale.Equals(other.MinimumScale) &&
                this.MaximumScale.Equals(other.MaximumScale);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != this.GetType())
                return false;

            return Equals((TextConfig)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Only size, IsVisible and Color feed the hash. Equals compares all three, so
                // equal configs still hash alike.
                int hashCode = this.size.GetHashCode();
                hashCode = (hashCode * 397) ^ this.IsVisible.GetHashCode();
                return (hashCode * 397) ^ this.Color.GetHashCode();
            }
        }

        public static bool operator ==(TextConfig left, TextConfig right)
        {
            // object.Equals returns true for two nulls and false for one; otherwise it calls the
            // virtual Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(TextConfig left, TextConfig right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
