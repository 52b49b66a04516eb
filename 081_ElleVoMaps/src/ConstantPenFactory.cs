using System.Windows.Media;

namespace ElleVo.Maps
{
    /// <summary>
    /// Pen factory that draws every entity with the same brush, width and dash style, whatever
    /// the entity's own colour and thickness. The width is in screen pixels, so it is divided by
    /// the map scale and the line keeps its width at every zoom.
    /// </summary>
    public class ConstantPenFactory : IPenFactory
    {
        private readonly SolidColorBrush brush;
        private readonly double thickness;
        private readonly DashStyle dashStyle;
        private readonly PenLineCap startLineCap;
        private readonly PenLineCap endLineCap;
        private readonly PenLineCap dashCap;
        private readonly PenLineJoin lineJoin;
        private readonly double miterLimit;

        private Pen cachedPen;
        private double cachedScale = double.NaN;

        public ConstantPenFactory(SolidColorBrush brush,
                                  double thickness = 1.0,
                                  DashStyle dashStyle = null,
                                  PenLineCap startLineCap = PenLineCap.Flat,
                                  PenLineCap endLineCap = PenLineCap.Flat,
                                  PenLineCap dashCap = PenLineCap.Flat,
                                  PenLineJoin lineJoin = PenLineJoin.Miter,
                                  double miterLimit = 10)
        {
            this.brush = brush;
            this.thickness = thickness;
            this.dashStyle = dashStyle;
            this.startLineCap = startLineCap;
            this.endLineCap = endLineCap;
            this.dashCap = dashCap;
            this.lineJoin = lineJoin;
            this.miterLimit = miterLimit;
        }

        /// <summary>
        /// The brush and thickness asked for are ignored, except that the given brush is used
        /// when this factory was made without one. The pen is frozen and reused while the scale
        /// stays the same.
        /// </summary>
        public Pen CreatePen(SolidColorBrush brush, double thickness, double scale)
        {
            if (this.brush == null)
            {
                return CreatePenCore(brush, scale);
            }

            if (cachedPen == null || cachedScale != scale)
            {
                cachedPen = CreatePenCore(this.brush, scale);
                cachedScale = scale;
            }

            return cachedPen;
        }

        private Pen CreatePenCore(Brush penBrush, double scale)
        {
            var pen = new Pen(penBrush, thickness / scale)
            {
                DashStyle = dashStyle ?? DashStyles.Solid,
                StartLineCap = startLineCap,
                EndLineCap = endLineCap,
                DashCap = dashCap,
                LineJoin = lineJoin,
                MiterLimit = miterLimit,
            };

            if (pen.CanFreeze)
            {
                pen.Freeze();
            }

            return pen;
        }
    }
}
