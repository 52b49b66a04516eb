/*
 * Draws one arrow at the entity's Origin by scaling a unit arrow from GeometrySymbol.CreateArrow,
 * which is rebuilt whenever ArrowHeadRatio or DeflectionAngle changes. Render places it with
 * TransformMatrix, whose offsets are replaced by the view position of Origin, and sizes both pen
 * and arrow by the map scale.
 */
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Units;

namespace ElleVo.Maps
{
    /// <summary>
    /// A map entity that stores an arrow.
    /// </summary>
    /// <seealso cref="MapEntity" />
    /// <remarks>
    /// This entity does not use its container, it always inherits from the parent container (ultimately the map) for its
    /// transformations.
    /// </remarks>
    public class MapArrowEntity : MapEntity
    {
        private double arrowHeadRatio;
        private Angle deflectionAngle;

        /// <summary>
        /// Defaults come first so that a loaded element, read from loadHelper by Name, overrides
        /// them. Setting ArrowHeadRatio and DeflectionAngle here also builds the first Geometry.
        /// </summary>
        public MapArrowEntity(Map map, Helpers loadHelper = null, object tag = null)
            : base(map, tag)
        {
            Stroke = Brushes.Magenta;
            Thickness = 1.0;
            ArrowHeadRatio = 0.2;
            DeflectionAngle = Angle.FromDegrees(30.0);
            ArrowSize = 10.0;
            ScaleArrow = true;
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

        public double ArrowSize { get; set; }

        public double ArrowHeadRatio
        {
            get => arrowHeadRatio;
            set
            {
                if (arrowHeadRatio != value)
                {
                    arrowHeadRatio = value;
                    UpdateGeometry();
                }
            }
        }

        public Angle DeflectionAngle
        {
            get => deflectionAngle;
            set
            {
                if (deflectionAngle != value)
                {
                    deflectionAngle = value;
                    UpdateGeometry();
                }
            }
        }

        public bool ScaleArrow { get; set; }

        public Matrix TransformMatrix { get; set; }


        private void UpdateGeometry()
        {
            Geometry = GeometrySymbol.CreateArrow(1.0, ArrowHeadRatio, DeflectionAngle);
        }

        public override Rect WorldRect => new Rect(Origin, new Size(ArrowSize, ArrowSize));

        public override void Render(double scale)
        {
            // Hidden, culled, below the minimum scale or with zero thickness: an empty render
            // context clears whatever was drawn before.
            if ((Visibility != Visibility.Visible) || IsCulled || (scale < MinimumScale) || (Thickness == 0.0))
            {
                using (RenderOpen())
                {
                }

                return;
            }

            var thickness = Thickness / scale;
            var pen = new Pen(Stroke, thickness);

            var point = MapToView(Origin);

            var matrix = TransformMatrix;

            // Only TransformMatrix's linear part is kept. Its translation is replaced so the
            // arrow's tail sits on Origin in view space.
            matrix.OffsetX = point.X;
            matrix.OffsetY = point.Y;

            var transform = new MatrixTransform(matrix);

            // With ScaleArrow set, ArrowSize is divided by scale to hold a steady on-screen size;
            // ArrowSize 10 at scale 2 gives 5. The negative y factor flips the unit arrow.
            var normalizedScale = ScaleArrow ? ArrowSize / scale : ArrowSize;

            // Geometry comes from CreateArrow as an unfrozen clone, which lets its Transform be
            // replaced on each render.
            Geometry.Transform = new MatrixTransform {Matrix = CreateScaleMatrix(normalizedScale, -normalizedScale)};

            using (var dc = RenderOpen())
            {
                dc.PushTransform(transform);

                dc.DrawGeometry(Foreground, pen, Geometry);
                dc.Pop();
            }
        }

        public void UpdateConfig(LineConfig config)
        {
            Stroke = new SolidColorBrush(config.Color);
            Foreground = new SolidColorBrush(config.Color);
            Thickness = config.Thickness;
        }
    }
}
