namespace ElleVo.Common.Charts
{
    using System;
    using System.Windows;

    using Infragistics;
    using Infragistics.Controls.Charts;

    /// <summary>
    /// Zoom helpers for XamDataChart.
    /// </summary>
    public static class XamDataChartExtensions
    {
        /// <summary>
        /// Keeps the chart's zoom window square, so a zoom or pan never stretches one axis against
        /// the other: after each change the window takes the larger of its width and height on
        /// both sides, about its centre, and is kept inside the unit square.
        /// </summary>
        public static void UseFixedAspectZoom(this XamDataChart chart)
        {
            var adjusting = false;
            chart.WindowRectChanged += (sender, e) =>
            {
                if (adjusting)
                    return;

                var square = SquareWindow(e.NewRect);
                if (square == e.NewRect)
                    return;

                adjusting = true;
                try
                {
                    chart.WindowRect = square;
                }
                finally
                {
                    adjusting = false;
                }
            };
        }

        /// <summary>
        /// The square window with the rect's centre and its larger side, moved back inside the
        /// unit square (0..1 on both axes). For example (0.2, 0.2, 0.2, 0.4) gives (0.1, 0.2, 0.4, 0.4).
        /// </summary>
        public static Rect SquareWindow(Rect window)
        {
            if (window.IsEmpty)
                return window;

            var side = Math.Min(Math.Max(window.Width, window.Height), 1d);
            var centreX = window.Left + window.Width / 2;
            var centreY = window.Top + window.Height / 2;
            var left = Math.Min(Math.Max(centreX - side / 2, 0d), 1d - side);
            var top = Math.Min(Math.Max(centreY - side / 2, 0d), 1d - side);
            return new Rect(left, top, side, side);
        }
    }
}
