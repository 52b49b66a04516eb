/*
 * Draws a group of text labels at map points, optionally with a symbol next to each, and exports
 * the labels as CAD text. Setting TextItems recomputes WorldRect from the label points and re-runs
 * culling. When a valid Symbol exists and the entity is visible within its own scale range, Render
 * draws each in-view symbol with its label beside it. Otherwise Render draws labels only, governed
 * by the Text config's visibility and scale range. The UpdateConfig overloads copy entity, symbol
 * or text settings from config objects into this entity, Symbol and Text.
 */
namespace ElleVo.Maps
{
    using ElleVo.Common;
    using ElleVo.Common.Cad;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// TextGroup display entity.
    /// </summary>
    public class MapTextGroupEntity : MapEntity
    {
        #region Private Fields

        /// <summary>
        /// Labels read directly by Render and export; the property setter is the only place that
        /// keeps WorldRect in step with them.
        /// </summary>
        private IEnumerable<MapText> textItems; 

        #endregion

        #region Construction

        /// <summary>
        /// Construct a new instance of the <see cref="MapTextGroupEntity"/> class.
        /// </summary>
        /// <param name="map">The map where this entity belongs.</param>
        /// <param name="tag">An optional user object storable in each entity.</param>
        public MapTextGroupEntity(Map map, Helpers loadHelper = null, object tag = null)
            : base(map, tag)
        {
            this.Text = new TextConfig();
            // Default zoom threshold. Render draws nothing when the scale is outside both this
            // entity's and Text's minimum to maximum scale ranges.
            this.MinimumScale = 0.3;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the collection of text items in this entity.
        /// </summary>
        public IEnumerable<MapText> TextItems
        {
            get
            {
                return this.textItems;
            }

            set
            {
                this.textItems = value;

                // Setting null leaves WorldRect and the culled state as they were.
                if (this.textItems != null)
                {
                    // Only label origins are joined, e.g. points (0,0) and (10,5) give a 10 by 5
                    // rect. One point gives a zero-size rect, and an empty collection leaves
                    // Rect.Empty.
                    var rect = Rect.Empty;

                    foreach (var text in this.textItems)
                    {
                        rect.Union(text.MapOrigin);
                    }

                    this.WorldRect = rect;
                    // Culling is re-run against the current CullRect because the extent just
                    // changed.
                    this.Cull(this.CullRect);
                }
            }
        }

        /// <summary>
        /// Gets or sets the text configuration.
        /// </summary>
        public TextConfig Text { get; set; }

        /// <summary>
        /// Gets or sets the symbol if used by this text group.
        /// </summary>
        public Symbol Symbol { get; set; }

        #endregion

        #region Public Methods

        public override void Render(double scale)
        {
            // The display is cleared only when the scale is below both minimums; Visibility is not
            // checked here, because the label-only branch below depends on Text settings.
            if (this.IsCulled || ((scale < this.MinimumScale && scale < this.Text.MinimumScale) || this.textItems == null))
            {
                using (this.RenderOpen())
                {
                }

                return;
            }

            using (DrawingContext dc = this.RenderOpen())
            {
                // Symbol mode needs a valid symbol, a visible entity and a scale within the
                // entity's own range.
                if (this.Symbol != null && this.Symbol.IsValid() && this.Visibility == Visibility.Visible && scale >= this.MinimumScale && scale <= this.MaximumScale)
                {
                    // With ShouldScale, Size is divided by scale so the symbol keeps a constant
                    // screen size, e.g. Size 10 at scale 2 gives 5.
                    var symbolScale = this.Symbol.ShouldScale ? this.Symbol.Size / scale : this.Symbol.Size;
                    var scaledThickness = this.Symbol.Thickness / scale;

                    // One pen is shared by every symbol in this render.
                    Pen pen = new Pen(this.Symbol.Stroke, scaledThickness);

                    foreach (var text in this.textItems)
                    {
                        // Items are culled by their origin point alone, so a label whose point
                        // lies just outside the view is not drawn even if its text would reach in.
                        if (CullRect.Contains(text.MapOrigin))
                        {
                            Point symbolLocation = MapToView(text.MapOrigin);
                            Point textLocation = symbolLocation;

                            // The shared symbol geometry gets its transform replaced for each
                            // item, with the same scale and flipped y, so the Bounds read next
                            // reflect it.
                            this.Symbol.Geometry.Transform = new MatrixTransform()
                            {
                                Matrix = new Matrix(symbolScale, 0, 0, -symbolScale, 0, 0),
                            };

                            if (!string.IsNullOrWhiteSpace(text.Text))
                            {
                                // A padding of 4/scale is added around the scaled symbol bounds,
                                // and the label is moved by the offset GetOffset returns for
                                // CenterRight of those bounds.
                                double padding = 4 / scale;
                                Point offset = GetOffset(PositionOrigin.CenterRight, Rect.Inflate(this.Symbol.Geometry.Bounds, padding, padding));
                                textLocation.X += offset.X;
                                textLocation.Y += offset.Y;

                                if (this.Text.IsVisible && scale >= this.Text.MinimumScale && scale <= this.Text.MaximumScale)
                                {
                                    // Text height is Size divided by scale.
                                    DrawText(dc, textLocation, text.Text, this.Text.Size / scale, text.RotationAngle, text.TextPosition, this.Text.Typeface, this.Text.Brush);
                                }
                            }

                            // The translation places the symbol geometry at the item's view
                            // position, and Pop undoes it before the next item.
                            dc.PushTransform(new TranslateTransform(symbolLocation.X, symbolLocation.Y));

                            if (this.Visibility == Visibility.Visible && scale >= this.MinimumScale)
                            {
                                dc.DrawGeometry(this.Symbol.Foreground, pen, this.Symbol.Geometry);
                            }

                            dc.Pop();
                        }
                    }
                }
                else if (this.Text.IsVisible && scale >= this.Text.MinimumScale && scale <= this.Text.MaximumScale)
                {
                    // Label-only mode, reached when there is no valid symbol or the entity is
                    // hidden or outside its own scale range; labels still follow Text's visibility
                    // and range.
                    foreach (var text in this.textItems)
                    {
                        if (!string.IsNullOrWhiteSpace(text.Text))
                        {
                            if (this.CullRect.Contains(text.MapOrigin) && this.Text.IsVisible)
                            {
                                DrawText(dc, this.MapToView(text.MapOrigin), text.Text, this.Text.Size / scale, text.RotationAngle, text.TextPosition, this.Text.Typeface, this.Text.Brush);
                            }
                        }
                    }
                }
            }
        }

        public override IEnumerable<AutoCadEntity> RenderToCadEntities()
        {
            // The export ignores scale ranges and per-item culling; it checks only that the whole
            // group is not culled and that Text is visible. Nothing runs until the result is
            // enumerated.
            if (this.IsCulled || this.Text.IsVisible == false)
            {
                yield break;
            }

            if (this.textItems == null)
            {
                yield break;
            }

            foreach (var text in this.textItems)
            {
                if (string.IsNullOrWhiteSpace(text.Text))
                {
                    continue;
                }

                TextEntity cadText = new TextEntity
                {
                    TextString = text.Text,
                    Origin = new Point(text.MapOrigin.X, -text.MapOrigin.Y),
                    Rotation = text.RotationAngle * System.Math.PI / 180.0,
                    Height = this.Text.Size / this.Map.Scale,
                    Brush = this.Text.Brush,
                    AttachmentPoint = text.TextPosition.ToAttachmentPoint(),
                };

                yield return cadText;
            }
        }

        public void UpdateConfig(SymbolTextEntityConfig config)
        {
            // Collapsed is used here, while Render itself only compares against Visible.
            this.Visibility = config.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            this.Opacity = config.Opacity;
            this.MinimumScale = config.MinimumScale;
            this.MaximumScale = config.MaximumScale;

            // Text is replaced with a new TextConfig, so code holding the old Text object no
            // longer affects rendering; Symbol is updated only if one exists.
            this.Text = new TextConfig(config.Text);
            this.Symbol?.UpdateConfig(config.Symbol);
        }
        
        public void UpdateConfig(SymbolGraphicConfig config)
        {
            this.Visibility = config.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            // Symbol must already be set; this overload changes no opacity and no Text settings.
            this.Symbol.SymbolType = config.Symbol;
            this.Symbol.Stroke = new SolidColorBrush(config.Color);
            this.Symbol.Foreground = new SolidColorBrush(config.Fill);
            this.Symbol.Thickness = config.Thickness;
            this.Symbol.Size = config.Size;
            this.MinimumScale = config.MinimumScale;
            this.MaximumScale = config.MaximumScale;
        }

        public void UpdateConfig(TextGraphicConfig config)
        {
            // Text is changed in place, and the entity-level visibility and scale range are left
            // untouched.
            this.Text.IsVisible = config.IsVisible;
            this.Text.Color = config.Foreground;
            this.Text.Size = config.Size;
            this.Text.MinimumScale = config.MinimumScale;
            this.Text.MaximumScale = config.MaximumScale;
        } 

        #endregion
    }
}
