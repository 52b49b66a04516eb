/*
 * Draws one text label at Origin. It projects the map point to view space, sizes the font as
 * EmSize divided by the map scale, and anchors the text by TextPosition. Because the world bounds
 * are a zero-size rect at Origin, culling depends only on that point. The label can also be
 * exported as CAD text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;

namespace ElleVo.Maps
{
    public class MapTextEntity : MapEntity
    {
        public MapTextEntity(Map map, Helpers loadHelper = null, object tag = null)
            : base(map, tag)
        {
            Typeface = DefaultTypeFace;
            Foreground = Brushes.LimeGreen;
            Background = null;
            EmSize = 10;
            MinimumScale = .3;
            TextPosition = PositionOrigin.TopCenter;
        }

        public string Text { get; set; }
        public SolidColorBrush Foreground { get; set; }
        public SolidColorBrush Background { get; set; }
        public double RotationAngle { get; set; }

        [DisplayName("Typeface")]
        public Typeface Typeface { get; set; }

        [DisplayName("Size")]
        public double EmSize { get; set; }

        public PositionOrigin TextPosition { get; set; }

        public override Rect WorldRect => new Rect(Origin.X, Origin.Y, 0, 0);

        public override void Render(double scale)
        {
            // A hidden, culled, out-of-scale or blank label still opens and closes the
            // DrawingContext, which clears whatever was drawn before.
            if (Visibility != Visibility.Visible || IsCulled || scale < MinimumScale || scale > MaximumScale 
                || string.IsNullOrWhiteSpace(Text))
            {
                using (var dc = RenderOpen())
                {
                }
                return;
            }

            using (var dc = RenderOpen())
            {
                // The font shrinks as the scale grows: EmSize 10 at scale 2 draws at 5. The
                // rotation is in degrees, and pixelsPerDip comes from the map's viewport.
                DrawText(dc, MapToView(Origin), Text, EmSize / scale, RotationAngle, TextPosition, Typeface,
                    Foreground, Map.Viewport.DpiScale.PixelsPerDip, 0.0, TextAlignment.Left, null);
            }
        }

        public override IEnumerable<AutoCadEntity> RenderToCadEntities()
        {
            // Unlike Render, this does not check the scale range, so labels outside
            // MinimumScale..MaximumScale are still exported.
            if (Visibility != Visibility.Visible || IsCulled || string.IsNullOrWhiteSpace(Text))
                yield break;

            if (!string.IsNullOrWhiteSpace(Text))
            {
                // Y is negated as in LocalToView, and degrees become radians (90 becomes about
                // 1.571). A PositionOrigin that ToAttachmentPoint does not map throws during
                // enumeration.
                var text = new TextEntity
                {
                    TextString = Text,
                    Origin = new Point(Origin.X, -Origin.Y),
                    Rotation = RotationAngle * Math.PI / 180,
                    Brush = Foreground,
                    Height = EmSize / Map.Scale,
                    AttachmentPoint = TextPosition.ToAttachmentPoint()
                };
                yield return text;
            }
        }


        #region XML

        public override XElement ToXElement(XName name)
        {
            var xElement = base.ToXElement(name);

            if (Foreground != null)
                xElement.Add(new XAttribute("Foreground", Foreground.ToBrushString()));

            return xElement;
        }

        /// <summary>
        /// Only a present, parseable Foreground replaces the constructor default, and a bad brush
        /// string is ignored. It returns false only when the base does, that is for null input.
        /// </summary>
        public override bool FromXElement(XElement xElement)
        {
            if (base.FromXElement(xElement))
            {
                var foreground = xElement.GetAttributeValue<string>("Foreground", null);
                if (foreground != null)
                {
                    try
                    {
                        Foreground = foreground.FromBrushString();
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

        /// <summary>
        /// Returns the segment's midpoint and its angle from the X axis in degrees. Angles beyond
        /// ±90 are turned by 180, so the text never runs backwards: end (-10, -10) from the origin
        /// gives -135, which becomes 45.
        /// </summary>
        public static void ComputeMidPointAndTextRotation(Point start, Point end, out Point midPoint,
            out double rotationAngle)
        {
            var distanceVector = end - start;
            midPoint = start + (distanceVector / 2.0);
            rotationAngle =
                Vector.AngleBetween(new Vector(1, 0), distanceVector);
            // adjust angle
            if (rotationAngle > 90 || rotationAngle < -90)
                rotationAngle = rotationAngle + 180;
        }
    }
}
