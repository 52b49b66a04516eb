using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace ElleVo.Maps
{
    /// <summary>
    /// Line and label style for a polyline on the map; MapPolylineEntity.UpdateConfig applies it.
    /// The defaults are the ones a new MapPolylineEntity starts with.
    /// </summary>
    public class PolylineGraphicConfig
    {
        public PolylineGraphicConfig()
        {
            ShowLine = true;
            LineMinimumScale = MapScaleDisplay.DefaultMinScale;
            LineMaximumScale = MapScaleDisplay.DefaultMaxScale;
            LineColor = Colors.Red;
            LineThickness = 1.0;
            // ToArray gives each instance its own array instead of the solid style's dash
            // collection.
            LineDashArray = DashStyles.Solid.Dashes.ToArray();
            ShowDirection = false;
            DirectionSizePix = 10;

            ShowText = true;
            TextColor = Colors.Red;
            TextEmSize = 11;
            TextPositionOnLine = 0.5;
            TextMinimumScale = 0.03;
            TextMaximumScale = MapScaleDisplay.DefaultMaxScale;
        }

        #region Line

        public bool ShowLine { get; set; }

        public double LineMinimumScale { get; set; }

        public double LineMaximumScale { get; set; }

        public Color LineColor { get; set; }

        public double LineThickness { get; set; }

        public double[] LineDashArray { get; set; }

        public bool ShowDirection { get; set; }

        public int DirectionSizePix { get; set; }

        #endregion

        #region Text

        public bool ShowText { get; set; }

        public Color TextColor { get; set; }

        public int TextEmSize { get; set; }

        /// <summary>
        /// Where the label sits along the line, 0 at the start and 1 at the end.
        /// </summary>
        public double TextPositionOnLine { get; set; }

        public double TextMinimumScale { get; set; }

        public double TextMaximumScale { get; set; }

        #endregion

        #region Static Members

        public static IEnumerable<double> AvailableThicknesses => new[] { 1.0, 2.0, 3.0, 4.0, 5.0 };

        public static IEnumerable<int> AvailableTextSizes => new[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24 };

        #endregion
    }
}
