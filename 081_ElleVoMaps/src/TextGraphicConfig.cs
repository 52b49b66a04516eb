/*
 * Holds the display settings for a map text label (visibility, scale range, colour, size and
 * alignment) and moves them to and from XML. Instances start from defaults in the parameterless
 * constructor or as a copy of another instance. ToXElement writes one child element per setting,
 * and FromXElement reads the same child names back, keeping the current value for any child that
 * is absent. GetPositionOrigin turns the horizontal and vertical alignment pair into a single
 * anchor point. Equals compares every setting by value.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;


namespace ElleVo.Maps
{
    public class TextGraphicConfig : IEquatable<TextGraphicConfig>
    {
        /// <summary>
        /// Backing field for Size, so every write to Size goes through the clamping setter.
        /// </summary>
        private double size;

        public bool IsVisible { get; set; } = true;

        // Parameterless constructor
        public TextGraphicConfig()
        {
            IsVisible = true;
            MinimumScale = MapScaleDisplay.DefaultMinScale;
            MaximumScale = MapScaleDisplay.DefaultMaxScale;
            // Foreground comes from RandomColor.GetColor rather than a fixed value, so whether two
            // freshly built instances compare equal depends on what that call returns.
            Foreground = RandomColor.GetColor(ColorScheme.Random, Luminosity.Dark);
            // Assigned through the property, so the clamp in the Size setter applies here too.
            Size = 10;
            TextAlignment = TextAlignment.Center;
            VerticalAlignment = VerticalAlignment.Top;
        }

        // Copy constructor
        public TextGraphicConfig(TextGraphicConfig other)
        {
            // Copies field by field from other, which must not be null; a null argument throws a
            // NullReferenceException on this first read.
            IsVisible = other.IsVisible;
            MinimumScale = other.MinimumScale;
            MaximumScale = other.MaximumScale;
            Foreground = other.Foreground;
            Size = other.Size;
            TextAlignment = other.TextAlignment;
            VerticalAlignment = other.VerticalAlignment;
        }

        // Returns an XElement with all properties of the instance.
        public XElement ToXElement(XName name)
        {
            // Enum values are written as their names and doubles as their text form. FromXElement
            // parses these same child names, so renaming one here breaks the round trip.
            return new XElement(name,
                new XElement("IsVisible", IsVisible),
                new XElement("MinimumScale", MinimumScale),
                new XElement("MaximumScale", MaximumScale),
                new XElement("Foreground", Foreground.ToColorString()),
                new XElement("Size", Size),
                new XElement("TextAlignment", TextAlignment),
                new XElement("VerticalAlignment", VerticalAlignment));
        }

        // Populates an instance with all properties from an element.
        public void FromXElement(XElement element)
        {
            // A null element leaves every property unchanged.
            if (element == null) return;

            // The explicit XElement-to-nullable casts give null when the child is missing, so ??
            // keeps the current value. This makes the method a partial update. Content that is
            // present but cannot be parsed throws a FormatException instead.
            IsVisible = (bool?)element.Element("IsVisible") ?? IsVisible;
            MinimumScale = (double?)element.Element("MinimumScale") ?? MinimumScale;
            MaximumScale = (double?)element.Element("MaximumScale") ?? MaximumScale;
            // The current colour is passed as the fallback, matching the ?? pattern used for the
            // other settings.
            Foreground = element.Element("Foreground").FromColorString(Foreground);
            Size = (double?)element.Element("Size") ?? Size;
            TextAlignment = element.GetElementValue("TextAlignment", TextAlignment);
            VerticalAlignment = element.GetElementValue("VerticalAlignment", VerticalAlignment);
        }

        public double MinimumScale { get; set; }

        public double MaximumScale { get; set; }

        public Color Foreground { get; set; }

        public double Size
        {
            get => size;
            // Every value, including those from FromXElement and the copy constructor, is passed
            // through Clamp with the bounds 3 and 100.
            set => size = value.Clamp(3, 100);
        }

        public TextAlignment TextAlignment { get; set; }

        /// <summary>
        /// An iterator that builds a new sequence on each enumeration, pairing each horizontal
        /// alignment with a display label.
        /// </summary>
        public static IEnumerable<Tuple<TextAlignment, string>> TextAlignmentOptions
        {
            get
            {
                yield return Tuple.Create(TextAlignment.Left, "Left");
                yield return Tuple.Create(TextAlignment.Right, "Right");
                yield return Tuple.Create(TextAlignment.Center, "Center");
                yield return Tuple.Create(TextAlignment.Justify, "Justify");
            }
        }

        public VerticalAlignment VerticalAlignment { get; set; }

        public static IEnumerable<Tuple<VerticalAlignment, string>> VerticalAlignmentOptions
        {
            get
            {
                yield return Tuple.Create(VerticalAlignment.Top, "Top");
                yield return Tuple.Create(VerticalAlignment.Middle, "Middle");
                yield return Tuple.Create(VerticalAlignment.Bottom, "Bottom");
            }
        }

        /// <summary>
        /// Gets the position origin based on the text and vertical alignment properties.
        /// </summary>
        public PositionOrigin GetPositionOrigin()
        {
            // Each alignment pair maps to one anchor. For example, Left with Bottom gives
            // BottomLeft, and Right with Middle gives CenterRight. Justify ignores the vertical
            // alignment and always gives Center. Any enum value outside the listed cases throws
            // ArgumentOutOfRangeException.
            switch (TextAlignment)
            {
                case TextAlignment.Center:
                    switch (VerticalAlignment)
                    {
                        case VerticalAlignment.Top:
                            return PositionOrigin.TopCenter;
                        case VerticalAlignment.Middle:
                            return PositionOrigin.Center;
                        case VerticalAlignment.Bottom:
                            return PositionOrigin.BottomCenter;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                case TextAlignment.Left:
                    switch (VerticalAlignment)
                    {
                        case VerticalAlignment.Top:
                            return PositionOrigin.TopLeft;
                        case VerticalAlignment.Middle:
                            return PositionOrigin.CenterLeft;
                        case VerticalAlignment.Bottom:
                            return PositionOrigin.BottomLeft;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                case TextAlignment.Right:
                    switch (VerticalAlignment)
                    {
                        case VerticalAlignment.Top:
                            return PositionOrigin.TopRight;
                        case VerticalAlignment.Middle:
                            return PositionOrigin.CenterRight;
                        case VerticalAlignment.Bottom:
                            return PositionOrigin.BottomRight;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                case TextAlignment.Justify:
                    return PositionOrigin.Center;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns a flag indicating whether two instances are equal. 
        /// </summary>
        public bool Equals(TextGraphicConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // The doubles are compared with exact ==, so scales or sizes that differ only by
            // rounding count as different.
            return MinimumScale == other.MinimumScale &&
                   MaximumScale == other.MaximumScale &&
                   Size == other.Size &&
                   IsVisible == other.IsVisible &&
                   Foreground == other.Foreground &&
                   TextAlignment == other.TextAlignment &&
                   VerticalAlignment == other.VerticalAlignment;
        }
    }
}
