/*
 * Provides map entities for raster images and point symbols. MapImageSourceEntity draws an image
 * through a configured matrix at a world origin. MapImageEntity either fills absolute world bounds
 * or is scaled and offset from its origin, and MapImageAsyncEntity also raises RequestRefresh on
 * every Cull. MapSymbolEntity draws a unit symbol geometry scaled and Y-flipped onto its origin,
 * and MapLabeledSymbolEntity adds a text label placed beside the symbol's padded bounds. Each
 * Render override reopens the drawing and leaves it empty when the entity is hidden, culled, below
 * its minimum scale or lacks the data it needs. The symbol entities also round-trip brushes
 * through XML attributes, export CAD points and text with Y negated, and copy styling from several
 * config types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;
using ElleVo.Geodetics;
using Action = System.Action;
using Timer = System.Timers.Timer;

namespace ElleVo.Maps
{
    #region Graphic Entities

    /// <summary>
    /// Inputs for MapImageSourceEntity: the image, the pixel size that forms its rectangle at
    /// (0,0), the world origin, and the matrix applied to that rectangle.
    /// </summary>
    public class MapImageSourceConfig
    {
        public ImageSource ImageSource { get; set; }
        public Size ImageSize { get; set; }
        public Point ImageOrigin { get; set; }
        public Matrix TransformationMatrix { get; set; }
    }

    public class MapImageSourceEntity : MapEntity
    {
        #region Ctor and Props

        /// <summary>
        /// MinimumScale 0 lets the image render at any non-negative scale. ApplyConfig sets
        /// validity, Origin and WorldRect before the first Render.
        /// </summary>
        public MapImageSourceEntity(Map map, MapImageSourceConfig config, object tag = null)
            : base(map, tag)
        {
            Config = config;
            MinimumScale = 0;
            ApplyConfig();
        }


        public MapImageSourceConfig Config { get; private set; }

        /// <summary>
        /// Forwards to the visual's bitmap scaling mode, which controls how DrawImage resamples the
        /// image.
        /// </summary>
        public BitmapScalingMode BitmapScalingMode
        {
            get { return VisualBitmapScalingMode; }
            set { VisualBitmapScalingMode = value; }
        }

        /// <summary>
        /// Render reads Config directly, so the new image, size and matrix take effect at the next
        /// Render. Origin and WorldRect are recomputed here.
        /// </summary>
        public void UpdateConfig(MapImageSourceConfig config)
        {
            Config = config;
            ApplyConfig();
        }

        /// <summary>
        /// Set only by ApplyConfig; false when there is no config or no image.
        /// </summary>
        private bool isValid;
        void ApplyConfig()
        {
            if (Config?.ImageSource == null)
            {
                isValid = false;
                return;
            }

            isValid = true;
            Origin = Projection.RealToMap(Config.ImageOrigin);

            // WorldRect is the axis-aligned box of the transformed image rectangle, moved by the
            // origin with Y negated. For example, a 100x50 image under a 2x scale matrix at origin
            // (10,20) becomes Rect(10,-20,200,100).
            var rct = new Rect(Config.ImageSize);
            rct.Transform(Config.TransformationMatrix);
            rct.Offset(Config.ImageOrigin.X, -Config.ImageOrigin.Y);
            WorldRect = rct;
        }

        #endregion

        #region Render
        public override void Render(double scale)
        {
            if (Visibility != Visibility.Visible || IsCulled || scale < MinimumScale || !isValid)
            {
                // Opening and disposing the context with nothing drawn clears the previous
                // content.
                using (RenderOpen())
                    return;
            }

            using (var dc = RenderOpen())
            {
                // Later pushes apply first, so the image rectangle is transformed by the matrix
                // and then moved to the view origin. Both transforms end when the context is
                // disposed.
                var origin = Map.Projection.WorldToView(Config.ImageOrigin);
                dc.PushTransform(new TranslateTransform(origin.X, origin.Y));
                dc.PushTransform(new MatrixTransform(Config.TransformationMatrix));
                dc.DrawImage(Config.ImageSource, new Rect(Config.ImageSize));
            }
        }

        #endregion
    }

    /// <summary>
    /// The event is raised before base.Cull runs with the same rectangle, so subscribers hear of
    /// every cull request.
    /// </summary>
    public class MapImageAsyncEntity : MapImageEntity
    {
        #region Ctor and props

        public MapImageAsyncEntity(Map map, object tag = null) : base(map, tag)
        {
        }
        #endregion

        #region Events

        public event EventHandler<EventArgs> RequestRefresh;
        /// <summary>
        /// Public so callers can request a refresh outside culling; the null-conditional call makes
        /// it a no-op without subscribers.
        /// </summary>
        public void NotifyRequestRefresh()
        {
            RequestRefresh?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Intersect

        public override void Cull(Rect cullRect)
        {
            NotifyRequestRefresh();
            base.Cull(cullRect);
        }

        #endregion
    }

    /// <summary>
    /// Image placement depends on AbsoluteBounds. When it is set, Bounds fixes the image in world
    /// space. Otherwise the image keeps its own size times ImageScale/scale and is offset from
    /// Origin.
    /// </summary>
    public class MapImageEntity : MapEntity
    {
        #region Ctor and Props

        /// <summary>
        /// By default the entity shows at any scale, uses absolute Bounds and applies no extra
        /// image scale.
        /// </summary>
        public MapImageEntity(Map map, object tag = null) : base(map, tag)
        {
            MinimumScale = 0;
            AbsoluteBounds = true;
            ImageScale = 1;
            Rotation = 0;
        }

        public ImageSource Image { get; set; }
        /// <summary>
        /// World rectangle whose Y values are negated before projection. It needs positive width
        /// and height even when AbsoluteBounds is false, because IsValid checks it.
        /// </summary>
        public Rect Bounds { get; set; }
        /// <summary>
        /// Offsets are used only for relative placement, multiplied by ImageScale/scale. OffsetY is
        /// subtracted, so a positive value moves the image up on screen.
        /// </summary>
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        public double Rotation { get; set; }
        public double ImageScale { get; set; }
        public bool AbsoluteBounds { get; set; }
        public Matrix TransformMatrix { get; set; }

        public BitmapScalingMode BitmapScalingMode
        {
            get { return VisualBitmapScalingMode; }
            set { VisualBitmapScalingMode = value; }
        }

        #endregion

        #region Helpers

        private bool IsValid()
        {
            return Image != null && Bounds.Width > 0 && Bounds.Height > 0;
        }

        #endregion

        /// <summary>
        /// In relative mode the image size is its own size times ImageScale/scale. For example, a
        /// 200x100 image with ImageScale 1 at scale 2 draws 100x50. With offsets (10,10) it sits 5
        /// right of and 5 above the view origin. Exceptions raised while drawing are caught and
        /// ignored.
        /// </summary>
        public override void Render(double scale)
        {
            if (Visibility != Visibility.Visible || IsCulled || scale < MinimumScale || !IsValid())
            {
                using (RenderOpen())
                    return;
            }

            try
            {
                var imageSource = Image;
                using (var dc = RenderOpen())
                {
                    var imgWidth = imageSource.Width * ImageScale / scale;
                    var imgHeight = imageSource.Height * ImageScale / scale;
                    var viewOrigin = MapToView(Origin);

                    var location = new Point(viewOrigin.X + OffsetX * ImageScale / scale, viewOrigin.Y - OffsetY * ImageScale / scale);
                    var imgBounds = new Rect(location, new Size(imgWidth, imgHeight));

                    // Both corners are projected even when AbsoluteBounds is false, in which case
                    // they go unused.
                    var topLeft = Map.Projection.WorldToView(Bounds.Left, -Bounds.Top);
                    var bottomRight = Map.Projection.WorldToView(Bounds.Right, -Bounds.Bottom);

                    if (AbsoluteBounds)
                    {
                        // Rect from two points takes the smallest rectangle containing both, so
                        // the Y flip cannot produce a negative size.
                        imgBounds = new Rect(topLeft, bottomRight);
                    }

                    dc.DrawImage(imageSource, imgBounds);
                }
            }
            catch (Exception)
            {
            }

        }
    }

    #endregion

    #region Symbol Entities

    /// <summary>
    /// Draws a symbol shape from GeometrySymbol at Origin, sized by SymbolSize, and exports it as a
    /// CAD point.
    /// </summary>
    public class MapSymbolEntity : MapEntity
    {
        #region Ctor and Props

        /// <summary>
        /// SymbolType is set through its property so a triangle Geometry exists from the start. XML
        /// loaded through loadHelper by Name is applied after the defaults and overrides them.
        /// </summary>
        public MapSymbolEntity(Map map, Helpers loadHelper = null, object tag = null) : base(map, tag)
        {
            Stroke = Brushes.Magenta;
            Thickness = 1;
            SymbolType = EntitySymbolType.Triangle;
            SymbolSize = 10;
            ScaleSymbol = true;
            MinimumScale = 0.2;

            if (loadHelper != null)
            {
                FromXElement(loadHelper.GetMapEntityElement(Name));
            }
        }

        public Geometry Geometry { get; set; }
        public SolidColorBrush Foreground { get; set; }
        public SolidColorBrush Stroke { get; set; }
        public double Thickness { get; set; }

        public double SymbolSize { get; set; }
        public bool ScaleSymbol { get; set; }

        private EntitySymbolType? symbolType;

        /// <summary>
        /// Geometry is rebuilt only when the value changes. Setting null keeps the old Geometry,
        /// but Render skips null and Empty types.
        /// </summary>
        public EntitySymbolType? SymbolType
        {
            get { return symbolType; }
            set
            {
                if (symbolType != value)
                {
                    symbolType = value;
                    UpdateGeometry();
                }
            }
        }

        private void UpdateGeometry()
        {
            if (symbolType != null)
                Geometry = GeometrySymbol.CreateGeometry(symbolType.Value);
        }

        /// <summary>
        /// The bounds are a fixed square of SymbolSize at Origin, independent of scale and
        /// ScaleSymbol.
        /// </summary>
        public override Rect WorldRect => new Rect(Origin, new Size(SymbolSize, SymbolSize));

        #endregion

        #region Render

        /// <summary>
        /// The matrix scales the unit geometry, flips Y and then translates it to the view origin.
        /// The pen is drawn inside that transform, so its width is divided by the same size. For
        /// example, Thickness 1, scale 2 and SymbolSize 10 give a 0.5 pen and size 5, hence a pen
        /// of 0.1 in geometry units that renders as 0.5.
        /// </summary>
        public override void Render(double scale)
        {
            if (Visibility != Visibility.Visible || IsCulled || scale < MinimumScale || SymbolType == null || SymbolType == EntitySymbolType.Empty)
            {
                using (RenderOpen())
                {
                }

                return;
            }

            if (SymbolType != null && SymbolType != EntitySymbolType.Empty)
            {
                var thickness = Thickness / scale;
                var pen = new Pen(Stroke, thickness);
                var trackedOrigin = MapToView(Origin);

                var matrix = Matrix.Identity;
                if (ScaleSymbol)
                {
                    var size = SymbolSize / scale;

                    // The negative Y factor flips the symbol geometry vertically.
                    matrix.Scale(size, -size);
                    pen.Thickness = pen.Thickness / size;
                }
                else
                {
                    matrix.Scale(SymbolSize, -SymbolSize);
                    pen.Thickness = pen.Thickness / SymbolSize;
                }

                // Translate is applied after the scale, so the offset is not scaled.
                matrix.Translate(trackedOrigin.X, trackedOrigin.Y);

                using (var dc = RenderOpen())
                {
                    dc.PushTransform(new MatrixTransform(matrix));
                    dc.DrawGeometry(Foreground, pen, Geometry);


                }
            }
        }

        #endregion

        /// <summary>
        /// Every visible, unculled symbol exports as one point with Y negated; scale limits and
        /// opacity are not checked.
        /// </summary>
        public override IEnumerable<AutoCadEntity> RenderToCadEntities()
        {
            if (Visibility != Visibility.Visible || IsCulled)
                yield break;

            var point = PointEntity.Create(Origin.X, -Origin.Y);
            point.Brush = Stroke;
            point.Thickness = Thickness;

            yield return point;
        }

        #region XML I/O

        /// <summary>
        /// Brushes are written as string attributes only when set, so a null brush leaves no
        /// attribute.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var xObject = base.ToXElement(name);

            if (Foreground != null)
                xObject.Add(new XAttribute("Foreground", Foreground.ToBrushString()));

            if (Stroke != null)
                xObject.Add(new XAttribute("Stroke", Stroke.ToBrushString()));

            return xObject;
        }

        /// <summary>
        /// Missing attributes keep the current brushes, unparseable values are ignored, and the
        /// result is false only when the base element is rejected.
        /// </summary>
        public override bool FromXElement(XElement xElement)
        {
            if (base.FromXElement(xElement))
            {
                string value;

                value = xElement.GetAttributeValue<string>("Foreground");
                if (value != null)
                {
                    try
                    {
                        Foreground = value.FromBrushString();
                    }
                    catch
                    {
                    }
                }

                value = xElement.GetAttributeValue<string>("Stroke");
                if (value != null)
                {
                    try
                    {
                        Stroke = value.FromBrushString();
                    }
                    catch
                    {
                    }
                }

                return true;
            }

            return false;
        }

        #endregion

        #region Update

        /// <summary>
        /// Styling comes from the nested Symbol settings, and the scale limits are left unchanged.
        /// </summary>
        public void UpdateConfig(SymbolEntityConfig config)
        {
            Visibility = config.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            Opacity = config.Opacity;
            SymbolType = config.Symbol.Symbol;
            Stroke = new SolidColorBrush(config.Symbol.Color);
            Foreground = new SolidColorBrush(config.Symbol.Fill);
            Thickness = config.Symbol.Thickness;
            SymbolSize = config.Symbol.Size;
        }

        /// <summary>
        /// Virtual so the labeled subclass can also copy the label origin. Unlike the other
        /// overload, it sets the scale limits and leaves Opacity alone.
        /// </summary>
        public virtual void UpdateConfig(SymbolGraphicConfig config)
        {
            Visibility = config.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            SymbolType = config.Symbol;
            Stroke = new SolidColorBrush(config.Color);
            Foreground = new SolidColorBrush(config.Fill);
            Thickness = config.Thickness;
            SymbolSize = config.Size;

            MinimumScale = config.MinimumScale;
            MaximumScale = config.MaximumScale;
        }

        #endregion
    }

    public class MapLabeledSymbolEntity : MapSymbolEntity
    {
        private static int MaxTextSizeMultiple = 3;

        #region Ctor and Props

        /// <summary>
        /// The base constructor already calls this class's FromXElement, and the defaults below
        /// then overwrite values such as Stroke and LabelBrush. A second FromXElement restores the
        /// stored values.
        /// </summary>
        public MapLabeledSymbolEntity(Map map, Helpers loadHelper = null, object tag = null)
            : base(map, loadHelper, tag)
        {
            IsTextVisible = true;
            Typeface = DefaultTypeFace;
            LabelBrush = Brushes.LimeGreen;
            LabelBackground = null;
            Stroke = Brushes.Wheat;

            EmSize = 10;

            MinimumScale = 0.3;
            LabelMinimumScale = 0.5;

            LabelPosition = PositionOrigin.CenterRight;
            TextPosition = PositionOrigin.CenterLeft;

            if (loadHelper != null)
            {
                FromXElement(loadHelper.GetMapEntityElement(Name));
            }
        }

        public bool IsTextVisible { get; set; }

        [DisplayName("Label")]
        public string Label { get; set; }

        [DisplayName("Label Brush")]
        public SolidColorBrush LabelBrush { get; set; }

        public SolidColorBrush LabelBackground { get; set; }

        public TextAlignment TextAlignment { get; set; }
        public Typeface Typeface { get; set; }
        public double EmSize { get; set; }

        public PositionOrigin LabelPosition { get; set; }
        public PositionOrigin TextPosition { get; set; }

        public double LabelMinimumScale { get; set; }

        #endregion

        #region Render

        /// <summary>
        /// The entity renders at the smaller of the two minimum scales so the label or the symbol
        /// can appear alone. For example, with MinimumScale 0.3 and LabelMinimumScale 0.5, scale
        /// 0.4 draws only the symbol and scale 0.25 draws nothing.
        /// </summary>
        public override void Render(double scale)
        {
            var minimumScale = Math.Min(LabelMinimumScale, MinimumScale);

            if (Visibility != Visibility.Visible || IsCulled || scale < minimumScale || Origin == PositionInvalid 
                || SymbolType == null || SymbolType == EntitySymbolType.Empty)
            {
                using (RenderOpen())
                {
                }

                return;
            }


            var viewPoint = MapToView(Origin);
            var textPoint = viewPoint;

            // A frozen Geometry cannot take a Transform. It is then drawn untransformed and the
            // label stays at the origin point.
            if (scale > MinimumScale && !Geometry.IsFrozen)
            {
                var scaleSize = ScaleSymbol ? SymbolSize / scale : SymbolSize;
                // The transform is set on the Geometry itself, so its Bounds are in view space.
                // The pen strokes the transformed shape, which is why the pen is divided only by
                // scale below.
                Geometry.Transform = new MatrixTransform { Matrix = new Matrix(scaleSize, 0, 0, -scaleSize, viewPoint.X, viewPoint.Y) };

                if (Geometry.Bounds.IsEmpty == false)
                {
                    // Padding of 4/scale keeps the label clear of the symbol before GetOffset
                    // places it on the chosen side.
                    var padding = 4 / scale;
                    var symbolBounds = Rect.Inflate(Geometry.Bounds, padding, padding);
                    var offsetBounds = GetOffset(LabelPosition, symbolBounds);

                    textPoint.X += offsetBounds.X;
                    textPoint.Y += offsetBounds.Y;
                }
            }

            using (var dc = RenderOpen())
            {
                // A blank but non-null label still passes. The text is rotated by the negative of
                // Map.WindowRotation in degrees.
                if (IsTextVisible && Label != null && scale > LabelMinimumScale)
                {
                    var size = EmSize / scale;
                    DrawText(dc, textPoint, Label, size, -Map.WindowRotation.DecimalDegrees, TextPosition, Typeface,
                            LabelBrush, Map.Viewport.DpiScale.PixelsPerDip, 0, TextAlignment, LabelBackground);
                }

                var thickness = Thickness / scale;
                var pen = new Pen(Stroke, thickness);

                if (Geometry != null && scale > MinimumScale)
                {
                    dc.DrawGeometry(Foreground, pen, Geometry);
                }
            }
        }

        /// <summary>
        /// Exports a point at the origin and, for non-blank labels, text anchored at the same point
        /// with an attachment derived from TextPosition.
        /// </summary>
        public override IEnumerable<AutoCadEntity> RenderToCadEntities()
        {
            if (Visibility != Visibility.Visible || IsCulled)
                yield break;

            var point = PointEntity.Create(Origin.X, -Origin.Y);
            point.Brush = Stroke;
            point.Thickness = Thickness;
            yield return point;

            if (!string.IsNullOrWhiteSpace(Label))
            {
                var textEntity = new TextEntity
                {
                    TextString = Label,
                    Origin = new Point(Origin.X, -Origin.Y),
                    Brush = Stroke,
                    Height = EmSize / Map.Scale,
                    AttachmentPoint = TextPosition.ToAttachmentPoint()
                };
                yield return textEntity;
            }
        }

        #endregion

        #region XML I/O

        public override XElement ToXElement(XName name)
        {
            var xObject = base.ToXElement(name);

            if (LabelBrush != null)
                xObject.Add(new XAttribute("LabelBrush", LabelBrush.ToBrushString()));

            return xObject;
        }

        /// <summary>
        /// Only LabelBrush is read here; a missing or unparseable value keeps the current brush.
        /// </summary>
        public override bool FromXElement(XElement xElement)
        {
            if (base.FromXElement(xElement))
            {
                var value = xElement.GetAttributeValue<string>("LabelBrush");
                if (value != null)
                {
                    try
                    {
                        LabelBrush = value.FromBrushString();
                    }
                    catch
                    {
                    }
                }

                return true;
            }

            return false;
        }

        #endregion

        #region Update

        /// <summary>
        /// Copies symbol, text and scale settings in one call; the label and text positions are not
        /// changed.
        /// </summary>
        public void UpdateConfig(SymbolTextEntityConfig config)
        {
            Visibility = config.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            Opacity = config.Opacity;
            SymbolType = config.Symbol.Symbol;
            Stroke = new SolidColorBrush(config.Symbol.Color);
            Foreground = new SolidColorBrush(config.Symbol.Fill);
            Thickness = config.Symbol.Thickness;
            SymbolSize = config.Symbol.Size;

            IsTextVisible = config.Text.IsVisible;
            LabelBrush = new SolidColorBrush(config.Text.Color);
            EmSize = config.Text.Size;


            MinimumScale = config.MinimumScale;
            MaximumScale = config.MaximumScale;
            LabelMinimumScale = config.Text.MinimumScale;
        }

        public override void UpdateConfig(SymbolGraphicConfig config)
        {
            base.UpdateConfig(config);
            LabelPosition = config.LabelOrigin;
        }

        /// <summary>
        /// Changes only the label's color, size, visibility and scale threshold.
        /// </summary>
        public void UpdateConfig(TextConfig textConfig)
        {
            LabelBrush = new SolidColorBrush(textConfig.Color);
            EmSize = textConfig.Size;
            LabelMinimumScale = textConfig.MinimumScale;
            IsTextVisible = textConfig.IsVisible;
        }

        /// <summary>
        /// LabelPosition sets which side of the symbol the label sits on, and TextPosition sets the
        /// text anchor derived from the alignments.
        /// </summary>
        public void UpdateConfig(TextGraphicConfig textConfig)
        {
            IsTextVisible = textConfig.IsVisible;
            LabelBrush = new SolidColorBrush((textConfig.Foreground));
            EmSize = textConfig.Size;

            LabelPosition = textConfig.GetPositionOrigin();
            LabelMinimumScale = textConfig.MinimumScale;

            TextAlignment = textConfig.TextAlignment;
            TextPosition = textConfig.TextAlignment.MapAlignment(textConfig.VerticalAlignment);
        }

        /// <summary>
        /// Visibility is forced to Visible. An invisible line config only makes the stroke
        /// transparent, so the fill and label can still show.
        /// </summary>
        public void UpdateConfig(LineGraphicConfig config)
        {
            Visibility = Visibility.Visible;
            MinimumScale = config.MinimumScale;
            MaximumScale = config.MaximumScale;
            Opacity = config.Opacity;
            Thickness = config.Thickness;
            Stroke = config.IsVisible ? new SolidColorBrush(config.Color) : Brushes.Transparent;
        }

        /// <summary>
        /// Same rule as the LineGraphicConfig overload, with the thickness and color taken from the
        /// nested Line settings.
        /// </summary>
        public void UpdateConfig(LineEntityConfig config)
        {
            Opacity = config.Opacity;
            Visibility = Visibility.Visible;
            Thickness = config.Line.Thickness;
            if (config.IsVisible)
            {
                Stroke = new SolidColorBrush(config.Line.Color);
            }
            else
            {
                Stroke = Brushes.Transparent;
            }

            MinimumScale = config.MinimumScale;
            MaximumScale = config.MaximumScale;
        }

        #endregion
    }

    #endregion
}
