/*
 * Turns a text string into WPF glyph geometry. The text is laid out with FormattedText and moved
 * so that the chosen attachment point falls on Origin. It is then flipped vertically about its
 * top-left corner and rotated about Origin. GetOffset works out that shift from the measured width
 * and height of the text.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Cad
{
    public class TextEntity:AutoCadEntity
    {
        public static TextEntity Create(string textString, Point origin, AttachmentPoint attachmentPoint,
            double rotation, double height, Typeface typeface)
        {
            var io = new TextEntity
            {
                TextString = textString,
                Origin = origin,
                AttachmentPoint = attachmentPoint,
                Rotation = rotation,
                Height = height,
                Typeface = typeface
            };
            // Bounds are a square with sides of length Height placed at Origin, not the measured
            // extent of the text.
            io.Bounds=new Rect(io.Origin, new Size(height, height));
            return io;
        }

        public string TextString { get; set; }
        public Point Origin { get; set; }
        public AttachmentPoint AttachmentPoint { get; set; }
        public double Rotation { get; set; }

        /// <summary>
        ///     group code: 40
        /// </summary>
        public double Height { get; set; }
        public Typeface Typeface { get;  set; }
        public bool IsSizePixel { get; set; }

        public override Geometry GetGeometry(System.Windows.Point layerOrigin)
        {
            // Null or empty text gives Geometry.Empty, which AsGeometry leaves out of its group.
            if (string.IsNullOrEmpty(TextString))
            {
                return Geometry.Empty;
            }

            // Tahoma is used when no typeface is set. Height is the em size, and the brush has no
            // effect on the outline that is built.
            var ft = new FormattedText(TextString,
                new CultureInfo("en-US"),
                FlowDirection.LeftToRight,
                Typeface ?? new Typeface("Tahoma"), Height, Brushes.Red, 1);
            // Origin is used as stored, and layerOrigin is not subtracted here.
            var ptText = Origin + GetOffset(AttachmentPoint, ft.Width, ft.Height);
            var textGeometry = ft.BuildGeometry(ptText);
            var transformMatrix = Matrix.Identity;

            // Flipping about ptText keeps that corner in place, and text that ran toward larger Y
            // now runs toward smaller Y. With BottomLeft and a text height of 10, ptText lies 10
            // above Origin, so after the flip the text spans Origin.Y to Origin.Y + 10.
            transformMatrix.ScaleAt(1, -1, ptText.X, ptText.Y);
            if (Rotation != 0)
            {
                // RotateAt is applied after the flip and takes degrees. It turns the text by minus
                // Rotation about Origin, not about ptText.
                transformMatrix.RotateAt(-Rotation, Origin.X, Origin.Y);
            }

            textGeometry.Transform = new MatrixTransform(transformMatrix);

            return textGeometry;
        }

        public static Vector GetOffset(AttachmentPoint attachment, double width, double height)
        {
            switch (attachment)
            {
                case AttachmentPoint.TopLeft:
                    return new Vector(0, 0);
                case AttachmentPoint.TopCenter:
                    return new Vector(0.5 * -width, 0);
                case AttachmentPoint.TopRight:
                    return new Vector(-width, 0);
                case AttachmentPoint.MiddleLeft:
                    return new Vector(0, 0.5 * height);
                case AttachmentPoint.MiddleCenter:
                    return new Vector(0.5 * -width, 0.5 * height);
                case AttachmentPoint.MiddleRight:
                    return new Vector(-width, 0.5 * height);
                case AttachmentPoint.BottomLeft:
                    return new Vector(0, height);
                case AttachmentPoint.BottomCenter:
                    return new Vector(0.5 * -width, height);
                case AttachmentPoint.BottomRight:
                    return new Vector(-width, height);
                // Unknown values get the same zero shift as TopLeft.
                default:
                    return new Vector(0, 0);
            }
        }
    }
}
