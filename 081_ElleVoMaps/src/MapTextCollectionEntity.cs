/*
 * Draws many text labels placed relative to one origin, keeping only those whose bounds fall in
 * the view as found through a spatial index, and exports the same in-view labels as CAD text
 * entities. FindEntitiesInView moves the cull rectangle into the labels' local frame and queries
 * the index, and both Render and RenderToCadEntities start from its result. Label offsets have y
 * flipped relative to Origin and fall back to this entity's Foreground and Typeface when they
 * carry none. Static helpers place a label at a line's midpoint with upright rotation and map CAD
 * attachment points to drawing positions.
 */
namespace ElleVo.Maps
{
    using ElleVo.Common;
    using ElleVo.Common.Cad;
    using ElleVo.Common.Cad.SpatialIndex;
    using ElleVo.Common.Extensions;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml.Linq;

    public class MapTextCollectionEntity : MapEntity
    {
        /// <summary>
        /// Spatial index of the labels, searched with the view envelope; it must be populated
        /// before Render or export runs.
        /// </summary>
        private RBush<SpatialEntity<TextEntity>> tree;

        private IList<TextEntity> textItems;

        public MapTextCollectionEntity(Map map, object tag = null)
            : base(map, tag)
        {
            this.Typeface = DefaultTypeFace;
            this.Foreground = Brushes.White;
            // Default zoom threshold: below a scale of 0.3, Render draws nothing.
            this.MinimumScale = 0.3;
        }
        
        public IList<TextEntity> TextItems
        {
            get
            {
                return this.textItems;
            }
        }


        public SolidColorBrush Foreground { get; set; }

        [DisplayName("Typeface")]

        public Typeface Typeface { get; set; }

        #region Public Methods

        public override void Render(double scale)
        {
            // Closing an empty context clears the previous drawing when the entity is hidden,
            // culled or zoomed out.
            if (this.Visibility != Visibility.Visible || this.IsCulled || scale < this.MinimumScale)
            {
                using (this.RenderOpen())
                {
                }

                return;
            }

            using (var dc = this.RenderOpen())
            {
                IReadOnlyList<SpatialEntity<TextEntity>> entities = this.FindEntitiesInView();

                // Returning inside the using block still closes the context, leaving an empty
                // drawing.
                if (entities.Count == 0)
                {
                    return;
                }

                foreach (var textEntity in entities)
                {
                    // Labels under 3/scale in both height and width are skipped, e.g. at scale 0.5
                    // anything smaller than 6 by 6.
                    double minTextHeight = 1 / scale * 3;

                    if (textEntity.Entity.Bounds.Height < minTextHeight)
                    {
                        if (textEntity.Entity.Bounds.Width < minTextHeight)
                        {
                            continue;
                        }
                    }

                    // A label's offset has y measured upward from Origin, so it is subtracted.
                    Point position = new Point(this.Origin.X + textEntity.Entity.Origin.X, this.Origin.Y - textEntity.Entity.Origin.Y);
                    Point viewLocation = this.MapToView(position);

                    SolidColorBrush foreColor = textEntity.Entity.Brush ?? this.Foreground;
                    Typeface typeFace = textEntity.Entity.Typeface ?? this.Typeface;

                    // Rotation is stored in radians and converted to degrees for drawing.
                    DrawText(dc, viewLocation, textEntity.Entity.TextString, textEntity.Entity.Height, textEntity.Entity.Rotation * 180.0 / System.Math.PI, MapAttachmentPoint(textEntity.Entity.AttachmentPoint), typeFace, foreColor);
                }
            }
        }
        
        private IReadOnlyList<SpatialEntity<TextEntity>> FindEntitiesInView()
        {
            // Get the cull rectangle mapped to world coordinates.
            Rect cullRect = this.CullRect;
            // Flipping y and shifting by Origin move the view rectangle into the labels' local
            // frame, the same frame the index holds.
            cullRect.Scale(1, -1);
            cullRect.Offset(-this.Origin.X, this.Origin.Y);

            Envelope envelope = new Envelope(cullRect.Left, cullRect.Top, cullRect.Right, cullRect.Bottom);
            return this.tree.Search(ref envelope);
        }

        /// <summary>
        /// Because this is an iterator, the index search runs only when the result is enumerated,
        /// using the cull rectangle at that moment.
        /// </summary>
        public override IEnumerable<AutoCadEntity> RenderToCadEntities()
        {
            IReadOnlyList<SpatialEntity<TextEntity>> entities = this.FindEntitiesInView();

            if (entities.Count == 0)
            {
                yield break;
            }

            foreach (var textEntity in entities)
            {
                // Blank labels are left out of the export, while Render still considers them.
                if (string.IsNullOrWhiteSpace(textEntity.Entity.TextString))
                {
                    continue;
                }

                TextEntity text = new TextEntity
                {
                    TextString = textEntity.Entity.TextString,
                    Origin = new Point(this.Origin.X + textEntity.Entity.Origin.X, -(this.Origin.Y - textEntity.Entity.Origin.Y)),
                    Rotation = textEntity.Entity.Rotation,
                    Height = textEntity.Entity.Height / this.Map.Scale,
                    Brush = textEntity.Entity.Brush ?? this.Foreground,
                    AttachmentPoint = textEntity.Entity.AttachmentPoint,
                };

                yield return text;
            }
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);

            if (this.Foreground != null)
            {
                element.Add(new XAttribute("Foreground", this.Foreground.ToBrushString()));
            }

            return element;
        }

        public override bool FromXElement(XElement xElement)
        {
            if (base.FromXElement(xElement))
            {
                var value = xElement.GetAttributeValue<string>("Foreground", null);

                if (value != null)
                {
                    try
                    {
                        // Foreground is always replaced by a new parsed brush; any failure is
                        // swallowed and the old brush stays.
                        this.Foreground = BrushExtensions.FromBrushString(value);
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

        #region Static Methods

        /// <summary>
        /// Returns the midpoint of a line and a text rotation in degrees within [-90, 90), so the
        /// label is never upside down whichever way the line runs.
        /// </summary>
        public static void ComputeMidPointAndTextRotation(Point start, Point end, out Point midPoint, out double rotationAngle)
        {
            Vector lineVec = Point.Subtract(end, start);

            var dist = lineVec.Length;

            // The angle is measured from the +y axis and negated, then wrapped into [0, 360). For
            // example, a line along +x gives AngleBetween -90, which becomes 90.
            var angle = -Vector.AngleBetween(new Vector(0, 1), lineVec);

            if (angle < 0.0)
            {
                angle += 360.0;
            }

            // Half the length along the unit direction gives the midpoint; when start equals end
            // the length is zero, Normalize yields NaN, and so does midPoint.
            var lineDist = dist / 2.0;
            var direction = lineVec;
            direction.Normalize();

            midPoint = Point.Add(start, Vector.Multiply(lineDist, direction));

            // Continuing the example, 90 becomes rotation 0; a line along -x gives 270, which also
            // becomes 0, and lines along +y or -y both give -90.
            if (angle >= 180.0)
            {
                rotationAngle = angle - 270.0;
            }
            else
            {
                rotationAngle = angle - 90.0;
            }
        }
        #endregion
        #region Helpers

        public static PositionOrigin MapAttachmentPoint(AttachmentPoint ap)
        {
            switch (ap)
            {
                case AttachmentPoint.TopLeft:
                    return PositionOrigin.TopLeft;

                case AttachmentPoint.TopCenter:
                    return PositionOrigin.TopCenter;

                case AttachmentPoint.TopRight:
                    return PositionOrigin.TopRight;

                // The Middle attachment points map to the Center positions.
                case AttachmentPoint.MiddleLeft:
                    return PositionOrigin.CenterLeft;

                case AttachmentPoint.MiddleCenter:
                    return PositionOrigin.Center;

                case AttachmentPoint.MiddleRight:
                    return PositionOrigin.CenterRight;

                case AttachmentPoint.BottomLeft:
                    return PositionOrigin.BottomLeft;

                case AttachmentPoint.BottomCenter:
                    return PositionOrigin.BottomCenter;

                case AttachmentPoint.BottomRight:
                    return PositionOrigin.BottomRight;

                // Any attachment point not listed falls back to TopLeft.
                default:
                    return PositionOrigin.TopLeft;
            }
        }
        #endregion
    }
}
