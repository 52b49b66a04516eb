using ElleVo.Common;
using ElleVo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.Maps
{
    /// <summary>
    /// Represents configuration settings for a symbol, including its visual properties
    /// and style for rendering on a map.
    /// </summary>
    public class SymbolGraphicConfig : IEquatable<SymbolGraphicConfig>
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the location, in image coordinates, where the label will be drawn. This is 
        /// relative to the upper left corner of the symbol.
        /// </summary>
        /// <remarks>
        /// The default constructor sets this to <see cref="PositionOrigin.BottomCenter"/>, meaning
        /// that the label will be drawn at the bottom edge of the symbol, horizontally centered.
        /// </remarks>
        public PositionOrigin LabelOrigin { get; set; } = PositionOrigin.CenterRight;

        /// <summary>
        /// Default color for symbols on a map.
        /// </summary>
        public static Color DefaultColor = Colors.Red;

        /// <summary>
        /// Constructor for <see cref="SymbolGraphicConfig"/>. This default constructor sets
        /// the config to use our defaults.
        /// </summary>
        public SymbolGraphicConfig()
        {
            // Every default is set here so that FromXElement, which keeps the current value of any
            // missing or unreadable element, falls back to these values on a new instance.
            IsVisible = true;
            MinimumScale = MapScaleDisplay.DefaultMinScale;
            MaximumScale = MapScaleDisplay.DefaultMaxScale;
            Symbol = EntitySymbolType.Triangle;
            // The stroke colour is picked at random, so two instances made by this constructor
            // will usually not compare equal.
            Color = RandomColor.GetColor(ColorScheme.Random, Luminosity.Bright);
            Fill = Colors.Transparent;
            Size = 10d;
            SizeUnits = SizeUnits.Pixels;
            Thickness = 1d;
            // This overrides the CenterRight initializer on the property, so a new instance starts
            // with the label at the bottom centre.
            LabelOrigin = PositionOrigin.BottomCenter;
        }

        /// <summary>
        /// Constructor for <see cref="SymbolGraphicConfig"/>. With a supplied configuration, 
        /// initialize this configuration with the parameter's value.
        /// </summary>
        /// <param name="other">The config values to initialize this new instance with.</param>
        public SymbolGraphicConfig(SymbolGraphicConfig other)
        {
            // The copy constructor takes over the values of another config and throws if it is
            // null; Color is a value type, so the copy shares no colour state with the source.
            IsVisible = other.IsVisible;
            MinimumScale = other.MinimumScale;
            MaximumScale = other.MaximumScale;
            Symbol = other.Symbol;
            Color = other.Color;
            Fill = other.Fill;
            Size = other.Size;
            SizeUnits = other.SizeUnits;
            Thickness = other.Thickness;
            LabelOrigin = other.LabelOrigin;
        }

        /// <summary>
        /// Get an xml representation of this config.
        /// </summary>
        /// <param name="name">Tag name to use for topmost element.</param>
        /// <returns>The top most element describing this config.</returns>
        public XElement ToXElement(XName name)
        {
            // Element names come from nameof, so renaming a property changes the XML tag and stops
            // older saved files from loading that value.
            return new XElement(name,
                new XElement(nameof(IsVisible), IsVisible),
                new XElement(nameof(MinimumScale), MinimumScale),
                new XElement(nameof(MaximumScale), MaximumScale),
                new XElement(nameof(Symbol), Symbol),
                new XElement(nameof(Color), Color.ToColorString()),
                new XElement(nameof(Fill), Fill.ToColorString()),
                new XElement(nameof(Size), Size),
                new XElement(nameof(SizeUnits), SizeUnits),
                new XElement(nameof(Thickness), Thickness),
                new XElement(nameof(LabelOrigin), LabelOrigin)
                );
        }

        /// <summary>
        /// From the supplied XElement, deserialize our configuration. If a parameter can't be deserialized, the
        /// property's current value is kept instead.
        /// </summary>
        public void FromXElement(XElement element)
        {
            // A null element leaves every property as it is.
            if (element == null)
                return;

            // The nullable casts give null when the element is missing, so the current value is
            // kept; text that is present but not a valid bool or number makes the cast throw.
            IsVisible = (bool?)element.Element(nameof(IsVisible)) ?? IsVisible;
            MinimumScale = (double?)element.Element(nameof(MinimumScale)) ?? MinimumScale;
            MaximumScale = (double?)element.Element(nameof(MaximumScale)) ?? MaximumScale;
            // The extension call takes the current value as its fallback, matching the rule used
            // for the nullable casts.
            Symbol = element.GetElementValue(nameof(Symbol), Symbol);
            // Element can return null here, and the call is made through an extension method, so a
            // missing Color element reaches FromColorString as null instead of throwing.
            Color = element.Element(nameof(Color)).FromColorString(Color);
            Fill = element.Element(nameof(Fill)).FromColorString(Fill);
            Size = (double?)element.Element(nameof(Size)) ?? Size;
            SizeUnits = element.GetElementValue(nameof(SizeUnits), SizeUnits);
            Thickness = (double?)element.Element(nameof(Thickness)) ?? Thickness;
            LabelOrigin = element.GetElementValue(nameof(LabelOrigin), LabelOrigin);
        }


        /// <summary>
        /// Gets or sets whether the symbol should appear on the map.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets the minimum scale at which to display the symbol.
        /// </summary>
        public double MinimumScale { get; set; }

        /// <summary>
        /// Gets or sets the maximum scale at which to display the symbol.
        /// </summary>
        public double MaximumScale { get; set; }

        /// <summary>
        /// Gets or sets the symbol to draw on the map. By default, this is
        /// triangle.
        /// </summary>
        public EntitySymbolType Symbol { get; set; }

        /// <summary>
        /// Gets or sets the color of the symbol's stroke.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets the inner fill color of the symbol's interior.
        /// </summary>
        public Color Fill { get; set; }

        /// <summary>
        /// Gets or sets the size of the symbol geometry.
        /// </summary>
        public double Size { get; set; }

        /// <summary>
        /// Gets or sets the kind of units the <see cref="Size"/> property is using:
        /// <see cref="SizeUnits.Map"/> or <see cref="SizeUnits.Pixels"/>.
        /// </summary>
        public SizeUnits SizeUnits { get; set; }

        /// <summary>
        /// Gets or sets the symbol stroke thickness.
        /// </summary>
        public double Thickness { get; set; }
        #endregion

        // Values in Size dropdown boxes.
        static readonly Lazy<IEnumerable<double>> sizes = new Lazy<IEnumerable<double>>(() =>
        {
            // The list is built once, on the first read of AvailableSizes, and then shared; the
            // values run from 1 to 100, which matches the range Symbol.Size clamps to.
            var list = new List<double>(100);
            for (int i = 1; i <= 100; i++)
            {
                list.Add(i);
            }

            return list;
        });

        /// <summary>
        /// Available stroke thicknesses for a symbol.
        /// </summary>
        public static IEnumerable<double> AvailableThicknesses => new double[] { 1d, 2d, 3d, 4d, 5d };

        /// <summary>
        /// Available sizes for a symbol geometry.
        /// </summary>
        public static IEnumerable<double> AvailableSizes => sizes.Value;

        /// <summary>
        /// Size unit options for combobox selection.
        /// </summary>
        public static IEnumerable<Tuple<SizeUnits, string>> SizeUnitOptions
        {
            get
            {
                // The pairs are produced again on every enumeration; the strings are the labels
                // shown in the combobox.
                yield return Tuple.Create(SizeUnits.Pixels, "Pixels");
                yield return Tuple.Create(SizeUnits.Map, "Map units");
            }
        }

        /// <summary>
        /// Position origin options for combobox selection.
        /// </summary>
        public static IEnumerable<Tuple<PositionOrigin, string>> PositionOriginOptions
        {
            get
            {
                // They are listed in row order, top to bottom and left to right within each row.
                yield return Tuple.Create(PositionOrigin.TopLeft, "Top left");
                yield return Tuple.Create(PositionOrigin.TopCenter, "Top center");
                yield return Tuple.Create(PositionOrigin.TopRight, "Top right");
                yield return Tuple.Create(PositionOrigin.CenterLeft, "Center left");
                yield return Tuple.Create(PositionOrigin.Center, "Center");
                yield return Tuple.Create(PositionOrigin.CenterRight, "Center right");
                yield return Tuple.Create(PositionOrigin.BottomLeft, "Bottom left");
                yield return Tuple.Create(PositionOrigin.BottomCenter, "Bottom center");
                yield return Tuple.Create(PositionOrigin.BottomRight, "Bottom right");
            }
        }

        /// <summary>
        /// Compare this instance with another instance for equality by value.
        /// </summary>
        public bool Equals(SymbolGraphicConfig other)
        {
            // The null check uses the == operator, which here compares references because the
            // class does not overload it.
            if (other == null)
            {
                return false;
            }

            // Two references to the same object need no field comparison.
            if (this == other)
            {
                return true;
            }

            // Doubles are compared exactly, so scales or sizes that differ only by rounding make
            // the configs unequal. GetHashCode and Equals(object) are not overridden, so hashed
            // collections do not use this comparison.
            return
                IsVisible == other.IsVisible &&
                MinimumScale == other.MinimumScale &&
                MaximumScale == other.MaximumScale &&
                Symbol == other.Symbol &&
                Color == other.Color &&
                Fill == other.Fill &&
                Size == other.Size &&
                SizeUnits == other.SizeUnits &&
                Thickness == other.Thickness &&
                LabelOrigin == other.LabelOrigin;
        }
    }
}
