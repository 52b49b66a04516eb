/*
 * Holds one set of line, fill and symbol settings for drawing map graphics in WPF, and turns them
 * into frozen brushes and pens for a given scale. Each color setter swaps in a new Lazy brush, so
 * a brush is built on first read and rebuilt only after its color changes. ActualLinePen and
 * GetCachedRenderContext each keep one result for one scale, plus a copy of the style it was built
 * from, and rebuild when the scale or the compared settings differ. CachedRenderContext takes its
 * pen from ActualLinePen, so both caches hold the same pen. ToXElement and FromXElement round-trip
 * the settings through Line, Fill and Symbol elements.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.Gis.Symbology
{
    /// <summary>
    /// Equality for RenderStyle requires the line, symbol and fill comparisons to all match, and
    /// both caches rely on it to notice that settings have changed.
    /// </summary>
    internal class RenderStyle : ILineStyle, ISymbolStyle, IFillStyle,
                                 IEquatable<ILineStyle>, IEquatable<ISymbolStyle>, IEquatable<IFillStyle>,
                                 IEquatable<RenderStyle>
    {
        /// <summary>
        /// These bounds are applied by the LineOpacity setter, both on direct assignment and when a
        /// value is loaded from XML.
        /// </summary>
        public const double MinOpacity = 0;
        public const double MaxOpacity = 1;

        /// <summary>
        /// Used when there are 10s/100s/1000s of graphics to render.
        /// </summary>
        public class CachedRenderContext
        {
            /// <summary>
            /// Every value is computed once in the constructor and is readonly, so a context
            /// describes the style only as it was when the context was built.
            /// </summary>
            public readonly Pen LinePen;
            public readonly SolidColorBrush LineBrush;
            public readonly SolidColorBrush FillBrush;
            public readonly SolidColorBrush SymbolFillBrush;
            public readonly double Scale;
            public readonly double SymbolRadius;
            public readonly bool HasSymbolImage;
            public readonly double SymbolImageWidth;
            public readonly double SymbolImageHeight;

            internal CachedRenderContext(RenderStyle style, double scale)
            {
                Scale = scale;
                // This pen is the one held by the style's ActualLinePen cache rather than a new
                // one, so the same frozen Pen object can sit in both caches.
                LinePen = style.ActualLinePen(scale);
                LineBrush = style.LineBrush;
                FillBrush = style.SolidFillBrush;
                SymbolFillBrush = style.SymbolFillBrush;
                // The radius is half the symbol size, and pixel sizes are also divided by scale:
                // SymbolSize 6 in pixels at scale 2 gives 6/2/2 = 1.5, while 6 in map units gives
                // 3 at any scale.
                SymbolRadius = (style.SymbolSizeUnit == DisplayUnit.MapUnits)
                                   ? style.SymbolSize/2.0
                                   : style.SymbolSize/2.0/scale;

                // Renderers can test this flag instead of SymbolImage; without an image, both
                // dimensions are 0.
                HasSymbolImage = (style.SymbolImage != null);
                if (HasSymbolImage)
                {
                    // The image size is divided by scale whatever SymbolSizeUnit is, so a 32-wide
                    // image with SymbolImageScale 1 at scale 4 gives 8.
                    SymbolImageWidth = style.SymbolImage.Width*style.SymbolImageScale/scale;
                    SymbolImageHeight = style.SymbolImage.Height*style.SymbolImageScale/scale;
                }
                else
                    SymbolImageWidth = SymbolImageHeight = 0;
            }
        }

        /// <summary>
        /// Single-entry cache for GetCachedRenderContext: the context, the scale it was built for,
        /// and a snapshot copy of the style at that time.
        /// </summary>
        private CachedRenderContext _cachedContext;
        private double _cachedContextScale = double.NaN;
        /// <summary>
        /// This holds a copy, not this instance, because Equals(RenderStyle) returns true for the
        /// same reference and so would never notice later property changes.
        /// </summary>
        private RenderStyle _cachedContextStyle;

        public RenderStyle()
        {
            // Colors are set through their properties so that each Lazy brush exists; with a null
            // Lazy, LineBrush, SolidFillBrush or SymbolFillBrush would throw on read.
            LineColor = Colors.Blue;
            LineThickness = 1.0;
            LineThicknessUnit = DisplayUnit.Pixels;
            LineDashStyle = DashStyleOption.Solid;
            LineCap = PenLineCap.Flat;
            LineJoin = PenLineJoin.Bevel;

            SolidFill = Colors.Transparent;
            SymbolFill = Colors.Transparent;

            SymbolSize = 6.0;
            SymbolSizeUnit = DisplayUnit.Pixels;
            SymbolImageScale = 1.0;
        }

        public RenderStyle(Color color)
            : this()
        {
            LineColor = color;
        }

        /// <summary>
        /// Copies go through the setters, so the copy gets its own Lazy brushes and a re-clamped
        /// opacity, but both caches start empty; SymbolImage is the same ImageSource object, not a
        /// duplicate.
        /// </summary>
        public RenderStyle(RenderStyle other)
        {
            LineColor = other.LineColor;
            LineThickness = other.LineThickness;
            LineThicknessUnit = other.LineThicknessUnit;
            LineDashStyle = other.LineDashStyle;
            LineCap = other.LineCap;
            LineJoin = other.LineJoin;
            SolidFill = other.SolidFill;
            SymbolFill = other.SymbolFill;
            SymbolSize = other.SymbolSize;
            SymbolSizeUnit = other.SymbolSizeUnit;
            SymbolImage = other.SymbolImage;
            SymbolImageScale = other.SymbolImageScale;
            LineOpacity = other.LineOpacity;
        }

        /// <summary>
        /// Only one context is kept. It is reused while the scale and style match, so alternating between
        /// two scales rebuilds the context on every switch.
        /// </summary>
        public CachedRenderContext GetCachedRenderContext(double scale)
        {
            // A context is rebuilt on first use, when IsEqualTo does not match the stored scale,
            // or when Equals(RenderStyle) finds that the snapshot differs in line, symbol or fill
            // settings.
            if (_cachedContext == null || !scale.IsEqualTo(_cachedContextScale) || !Equals(_cachedContextStyle))
            {
                _cachedContext = new CachedRenderContext(this, scale);
                _cachedContextScale = scale;
                // The snapshot is taken together with the build, so the next call compares against
                // the settings this context was made from.
                _cachedContextStyle = new RenderStyle(this);
            }
            return _cachedContext;
        }

        #region ILineStyle Members

        /// <summary>
        /// Each color is paired with a Lazy brush that its setter replaces: the frozen brush is
        /// made on first read, and a color change discards the old one.
        /// </summary>
        private Color _lineColor;
        private Lazy<SolidColorBrush> _lazyLineBrush;

        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                _lazyLineBrush = new Lazy<SolidColorBrush>(CreateLineBrush);
            }
        }

        private SolidColorBrush CreateLineBrush()
        {
            var brush = new SolidColorBrush(_lineColor);
            // A frozen brush cannot be modified and can be used from any thread, so one brush can
            // serve every graphic drawn with this style.
            brush.Freeze();
            return brush;
        }

        public SolidColorBrush LineBrush
        {
            get { return _lazyLineBrush.Value; }
        }

        public double LineThickness { get; set; }
        public DisplayUnit LineThicknessUnit { get; set; }
        public DashStyleOption LineDashStyle { get; set; }

        public PenLineCap LineCap { get; set; }
        public PenLineJoin LineJoin { get; set; }
        /// <summary>
        /// Opacity is set by this initializer rather than by the constructors, so a default
        /// instance starts fully opaque at 1.0.
        /// </summary>
        private double _lineOpacity = 1.0;

        public double LineOpacity
        {
            get { return _lineOpacity; }
            // Values outside MinOpacity..MaxOpacity are bounded through MathHelpers.Clamp.
            set { _lineOpacity = MathHelpers.Clamp(value, MinOpacity, MaxOpacity); }
        }

        #endregion

        #region IFillStyle Members

        /// <summary>
        /// Fill color follows the same lazy, frozen brush pattern as the line color.
        /// </summary>
        private Color _solidFill;
        private Lazy<SolidColorBrush> _lazySolidFillBrush;

        public Color SolidFill
        {
            get { return _solidFill; }
            set
            {
                _solidFill = value;
                _lazySolidFillBrush = new Lazy<SolidColorBrush>(CreateSolidFillBrush);
            }
        }

        private SolidColorBrush CreateSolidFillBrush()
        {
            var brush = new SolidColorBrush(_solidFill);
            brush.Freeze();
            return brush;
        }

        public SolidColorBrush SolidFillBrush
        {
            get { return _lazySolidFillBrush.Value; }
        }

        #endregion

        #region ISymbolStyle Members

        private Color _symbolFill;
        private Lazy<SolidColorBrush> _lazySymbolFillBrush;

        public Color SymbolFill
        {
            get { return _symbolFill; }
            set
            {
                _symbolFill = value;
                _lazySymbolFillBrush = new Lazy<SolidColorBrush>(CreateSymbolFillBrush);
            }
        }

        private SolidColorBrush CreateSymbolFillBrush()
        {
            var brush = new SolidColorBrush(_symbolFill);
            brush.Freeze();
            return brush;
        }

        public SolidColorBrush SymbolFillBrush
        {
            get { return _lazySymbolFillBrush.Value; }
        }

        public double SymbolSize { get; set; }
        public DisplayUnit SymbolSizeUnit { get; set; }

        public ImageSource SymbolImage { get; set; }
        public double SymbolImageScale { get; set; }

        #endregion

        #region IXmlSerialize Members

        /// <summary>
        /// Writes the Line, Fill and Symbol children in that order; SymbolImage has no element, so
        /// it exists only in memory.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            return new XElement(name, LineElement(), FillElement(), SymbolElement());
        }

        private XElement LineElement()
        {
            // Enum settings are written as their names through XElement's content conversion.
            return new XElement("Line",
                // Line color
                LineColor.ToXElement("LineColor"),
                // Line thickness
                new XElement("Thickness", LineThickness),
                // Thickness Unit
                new XElement("ThicknessUnit", LineThicknessUnit),
                // Dash Style
                new XElement("DashStyle", LineDashStyle),
                // Line Cap
                new XElement("LineCap", LineCap),
                // Line Join
                new XElement("LineJoin", LineJoin),
                // Line Opacity
                new XElement("LineOpacity", LineOpacity)
                );
        }

        private XElement FillElement()
        {
            return new XElement("Fill",
                // Solid fill color
                SolidFill.ToXElement("SolidFill")
                );
        }

        private XElement SymbolElement()
        {
            return new XElement("Symbol",
                // Symbol Fill
                SymbolFill.ToXElement("SymbolFill"),
                // Symbol size
                new XElement("SymbolSize", SymbolSize),
                // Symbol image scale
                new XElement("SymbolScale", SymbolImageScale),
                // Symbol Size Unit
                new XElement("SymbolSizeUnit", SymbolSizeUnit)
                );
        }

        /// <summary>
        /// A null element leaves every setting unchanged, and a missing Line, Fill or Symbol
        /// section leaves that group as it is, so partial XML overrides only what it contains.
        /// </summary>
        public virtual void FromXElement(XElement element)
        {
            if (element == null)
                return;

            FromLineElement(element.Element("Line"));
            FromFillElement(element.Element("Fill"));
            FromSymbolElement(element.Element("Symbol"));
        }

        private void FromLineElement(XElement line)
        {
            if (line == null)
                return;

            LineColor = line.Element("LineColor").FromXElement(LineColor);
            // Casting a missing element to double? yields null, so the current thickness stays;
            // text that is not a number throws FormatException.
            LineThickness = (double?)line.Element("Thickness") ?? LineThickness;
            LineThicknessUnit = line.GetElementValue("ThicknessUnit", LineThicknessUnit);
            LineDashStyle = line.GetElementValue("DashStyle", LineDashStyle);
            LineCap = line.GetElementValue("LineCap", LineCap);
            LineJoin = line.GetElementValue("LineJoin", LineJoin);
            // The value goes through the setter, so a stored opacity outside the bounds is clamped
            // on load.
            LineOpacity = (double?)line.Element("LineOpacity") ?? LineOpacity;
        }

        private void FromFillElement(XElement fill)
        {
            if (fill == null)
                return;

            SolidFill = fill.Element("SolidFill").FromXElement(SolidFill);
        }

        private void FromSymbolElement(XElement symbol)
        {
            if (symbol == null)
                return;

            // The XML name SymbolScale maps to SymbolImageScale.
            SymbolImageScale = (double?)symbol.Element("SymbolScale") ?? SymbolImageScale;
            SymbolFill = symbol.Element("SymbolFill").FromXElement(SymbolFill);
            SymbolSize = (double?)symbol.Element("SymbolSize") ?? SymbolSize;
            SymbolSizeUnit = symbol.GetElementValue("SymbolSizeUnit", SymbolSizeUnit);
        }

        #endregion

        /// <summary>
        /// Builds a new, unfrozen pen with its own brush on every call. Pixel thickness is divided
        /// by scale, so 2 at scale 4 gives 0.5, while map-unit thickness is used as is.
        /// </summary>
        public Pen CreatePen(double scale)
        {
            var thickness = (LineThicknessUnit == DisplayUnit.MapUnits)
                                ? LineThickness
                                : LineThickness/scale;

            // One cap value is applied to both ends of the line and to every dash.
            var pen = new Pen(new SolidColorBrush(LineColor), thickness)
            {
                LineJoin = LineJoin,
                EndLineCap = LineCap,
                StartLineCap = LineCap,
                DashCap = LineCap
            };
            // Solid lines leave the pen's DashStyle at its default; any other option gets a dash
            // array from DisplayHelpers.ToDashArray with offset 0.
            if (LineDashStyle != DashStyleOption.Solid)
            {
                pen.DashStyle = new DashStyle(DisplayHelpers.ToDashArray(LineDashStyle), 0);
            }
            return pen;
        }

        /// <summary>
        /// Single-entry pen cache for ActualLinePen, kept separately from the render-context cache.
        /// </summary>
        private Pen _actualLinePen;
        private double _currentScale = double.NaN;
        private RenderStyle _actualLinePenStyle;

        /// <summary>
        /// Reuses the frozen pen while the scale and line settings match, and builds a new one when either changes.
        /// </summary>
        public Pen ActualLinePen(double scale)
        {
            // The cast selects Equals(ILineStyle), so only line settings are compared and changing
            // fill or symbol settings keeps the pen; a non-null pen also guarantees that the
            // snapshot is set.
            if (_actualLinePen != null && scale.IsEqualTo(_currentScale) && Equals((ILineStyle) _actualLinePenStyle))
                return _actualLinePen;

            _actualLinePen = CreatePen(scale);
            _currentScale = scale;
            _actualLinePenStyle = new RenderStyle(this);
            // The pen is frozen before it is returned, so callers sharing the cached pen cannot
            // modify it.
            _actualLinePen.Freeze();
            return _actualLinePen;
        }

        #region Implementation of IEquatable<ILineStyle>

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(ILineStyle other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Doubles are compared with ==, so thicknesses that differ by any amount count as
            // different styles.
            return other.LineCap == LineCap
                   && other.LineColor == LineColor
                   && other.LineDashStyle == LineDashStyle
                   && other.LineJoin == LineJoin
                   && other.LineThickness == LineThickness
                   && other.LineThicknessUnit == LineThicknessUnit;
        }

        #endregion

        #region Implementation of IEquatable<ISymbolStyle>

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(ISymbolStyle other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // object.Equals treats two null images as equal, and a null against an image as
            // different.
            return other.SymbolFill == SymbolFill
                   && Equals(other.SymbolImage, SymbolImage)
                   && other.SymbolImageScale == SymbolImageScale
                   && other.SymbolSize == SymbolSize
                   && other.SymbolSizeUnit == SymbolSizeUnit;
        }

        #endregion

        #region Implementation of IEquatable<IFillStyle>

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(IFillStyle other)
        {
            if (other == null)
                return false;
            
            if (ReferenceEquals(this, other))
                return true;
            
            return other.SolidFill == SolidFill;
        }

        #endregion

        #region Implementation of IEquatable<RenderStyle>

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(RenderStyle other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Each cast picks one interface overload, and all three must report a match.
            return Equals((ILineStyle) other)
                   && Equals((ISymbolStyle) other)
                   && Equals((IFillStyle) other);
        }

        #endregion
    }
}
