/*
 * Draws a centred, zoomable plan view: a grid with axis ticks and distance labels, a cross for
 * each track point, and coloured error ellipses and range circles with name labels. XYPlotPanel
 * holds the data as dependency properties; on a change it points its XYCanvas's DataContext at
 * itself and asks the canvas to redraw. XYCanvas moves its origin to its centre with a
 * TranslateTransform on resize and zoom, so OnRender works in coordinates where (0,0) is the
 * middle. The mouse wheel steps the half-height scale through a fixed ladder of ranges.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace XYPlot
{
    /// <summary>
    /// Interaction logic for XYPlotPanel.xaml
    /// </summary>
    public partial class XYPlotPanel : UserControl
    {
        /// <summary>
        /// Filled by SetLop; the list object is kept and only its contents are replaced.
        /// </summary>
        public List<RangeCircle> rangeCircleList;

        public XYPlotPanel()
        {
            this.InitializeComponent();
            rangeCircleList = new List<RangeCircle>();
        }

        #region XYData DependencyProperty
        public static readonly DependencyProperty XYDataProperty =
            DependencyProperty.Register("XYData",
                typeof(List<Point>),
                typeof(XYPlotPanel),
                new FrameworkPropertyMetadata(OnXYDataChanged));

        /// <summary>
        /// Re-points the canvas at this panel and queues an OnRender. Only assigning a new list
        /// fires it; adding to the existing list does not trigger a redraw.
        /// </summary>
        public static void OnXYDataChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            XYPlotPanel panel = obj as XYPlotPanel;
            panel.xyCanvas.DataContext = panel;
            panel.xyCanvas.InvalidateVisual();
        }

        public List<Point> XYData
        {
            get { return GetValue(XYDataProperty) as List<Point>; }
            set { SetValue(XYDataProperty, value); }
        }
        #endregion

        #region ErrorEllipseList DependencyProperty
        public static readonly DependencyProperty ErrorEllipseListProperty =
            DependencyProperty.Register("ErrorEllipseList",
                typeof(List<ErrorEllipse>),
                typeof(XYPlotPanel),
                new FrameworkPropertyMetadata(OnErrorEllipseListChanged));
        /// <summary>
        /// Same redraw path as OnXYDataChanged, fired when a different ellipse list is assigned.
        /// </summary>
        public static void OnErrorEllipseListChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            XYPlotPanel panel = obj as XYPlotPanel;
            panel.xyCanvas.DataContext = panel;
            panel.xyCanvas.InvalidateVisual();
        }
        public List<ErrorEllipse> ErrorEllipseList
        {
            get { return GetValue(ErrorEllipseListProperty) as List<ErrorEllipse>; }
            set { SetValue(ErrorEllipseListProperty, value); }
        }

        /// <summary>
        /// Replaces the contents of this panel's rangeCircleList with the given circles; it neither
        /// redraws nor touches the canvas's own rangeCircleList field.
        /// </summary>
        public void SetLop(List<RangeCircle> rangeCircles)
        {
            rangeCircleList.Clear();
            rangeCircleList.AddRange(rangeCircles);
        }

        #endregion
    }

    /// <summary>
    /// XYCanvas - Derived from the Canvas class, this class 
    ///            will redraw itself when the DataContext (this)
    ///            is updated.
    /// </summary>
    public class XYCanvas : Canvas
    {
        /// <summary>
        /// The canvas's own data properties; OnRender reads these, not the panel's.
        /// </summary>
        public static readonly DependencyProperty XYDataProperty =
            DependencyProperty.Register("XYData",
                typeof(List<Point>),
                typeof(XYCanvas));

        public static readonly DependencyProperty ErrorEllipseListProperty =
            DependencyProperty.Register("ErrorEllipseList",
                typeof(List<ErrorEllipse>),
                typeof(XYCanvas));


        public List<Point> XYData
        {
            get { return GetValue(XYDataProperty) as List<Point>; }
            set { SetValue(XYDataProperty, value); }
        }

        public List<ErrorEllipse> ErrorEllipseList
        {
            get { return GetValue(ErrorEllipseListProperty) as List<ErrorEllipse>; }
            set { SetValue(ErrorEllipseListProperty, value); }
        }

        /// <summary>
        /// Read by OnRender for range circles.
        /// </summary>
        public List<RangeCircle> rangeCircleList;
        /// <summary>
        /// Ladder of half-height values the wheel steps through, from 0.1 to 1000 units.
        /// </summary>
        private double[] possibleRanges;
        /// <summary>
        /// Distance from the centre to the top or bottom edge, in plot units; the horizontal scale
        /// is derived from the same value.
        /// </summary>
        private double maxRange;
        Pen pen;
        Typeface typeface;
        System.Globalization.CultureInfo cultureInfo;
        Pen gridPen;
        Pen dataPen;
        LinearGradientBrush bgBrush;

        public XYCanvas()
        {
            this.SizeChanged += XYCanvas_SizeChanged;
            this.MouseWheel += XYCanvas_MouseWheel;

            dataPen = new Pen(Brushes.LimeGreen, 1.0);

            pen = new Pen(Brushes.Black, 1);
            typeface = new Typeface("Tahoma");
            cultureInfo = System.Globalization.CultureInfo.GetCultureInfo("en-us");

            bgBrush = new LinearGradientBrush(Colors.LightGray, Colors.DarkSlateGray, 90);
            gridPen = new Pen(Brushes.Black, 1);

            possibleRanges = new double[] { 0.1f, 0.2f, 0.5, 1, 2, 5, 10, 20, 50, 100, 200, 500, 1000 };
            maxRange = 10; // meters per side

        }

        /// <summary>
        /// Moves maxRange one rung along possibleRanges. Wheel down finds the first rung at or
        /// above it and takes the one below; wheel up finds the highest rung at or below it and
        /// takes the one above. From 10, down gives 5 and up gives 20, and a value between rungs,
        /// such as 7, snaps to 5 or 10. At either end the value stays put.
        /// </summary>
        private void XYCanvas_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (e.Delta < 0)
            {
                for (int i = 1; i < possibleRanges.Length; i++)
                {
                    if (maxRange <= possibleRanges[i])
                    {
                        maxRange = possibleRanges[i - 1];
                        break;
                    }
                }
            }
            else
            {
                for (int i = possibleRanges.Length -2; i >= 0; i--)
                {
                    if (maxRange >= possibleRanges[i])
                    {
                        maxRange = (possibleRanges[i+1]);
                        break;
                    }
                }
            }

            // Re-applies the centring transform, then redraws at the new scale.
            RenderTransform = new TranslateTransform(RenderSize.Width / 2, RenderSize.Height / 2);
            InvalidateVisual();
        }

        private void XYCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The centring transform follows the new size reported by layout.
            if (ActualHeight > 0 && ActualWidth > 0)
            {
                RenderTransform = new TranslateTransform(e.NewSize.Width / 2, e.NewSize.Height / 2);
            }
        }

        /// <summary>
        /// All drawing is relative to the centre set by the TranslateTransform, and y grows
        /// downward as usual in WPF, so a positive Y lands below the x-axis.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {

            double h = RenderSize.Height;
            double w = RenderSize.Width;

            // Nothing is drawn until layout has given the canvas a size.
            if (h <= 0 || w <= 0)
            {
                return;
            }

            // The clip rectangle starts at (-w/2,-h/2) because the origin is at the centre; it
            // stops markers and labels drawn past the edge from showing outside the control.
            Geometry clip = new RectangleGeometry(new Rect(new Point(-w/2, -h/2), RenderSize)); 
            dc.PushClip(clip);
            dc.DrawRectangle(bgBrush, null, new Rect(new Point(-w / 2, -h / 2), new Size(w, h)));

            // Pixels per plot unit, with maxRange covering half the height: h 400 and maxRange 10
            // give 20. The same factor is used for x, so both axes share one scale.
            double pixelDist = h / maxRange / 2;

            // determine appropriate grid size...
            double grid = 1.0;

            if (maxRange <= 0.1)
            {
                grid = 0.01;
            }

            // Picks the tick step from maxRange, from 0.05 up to 100; e.g. maxRange 20 falls in
            // the <= 50 branch and gives 5. A maxRange above 1000 keeps the default 1.0.
            if (maxRange < 0.5)
            {
                grid = 0.05;
            }
            else if (maxRange <= 1)
                {
                    grid = 0.1;
                }
            else if (maxRange <= 2.5)
                {
                    grid = 0.25;
;                }
            else if (maxRange <= 5)
                {
                    grid = 0.5;
                }
            else if (maxRange <= 10)
                {
                    grid = 1.0;
                }
            else if (maxRange <= 50)
                {
                    grid = 5.0;
                }
            else if (maxRange <= 100)
                {
                    grid = 10.0;
                }
            else if (maxRange <= 500)
                {
                    grid = 50.0;
                }
            else if (maxRange <= 1000)
                {
                    grid = 100.0;
                }

            int gridIdx = 5;

            // draw the grid

            int gridCounter = 0;
            bool stop = false;
            // draw the Y-axis
            dc.DrawLine(gridPen, new Point(0, -h / 2), new Point(0, h / 2)); 


            // Walks outward from the centre one step at a time, drawing each tick above and below
            // the origin; every fifth is a major tick. The loop ends after the first tick past h/2
            // minus its width. With h 400, maxRange 10 and grid 1, ticks sit 20 px apart with
            // majors at 100 and 200 px. The 100 px tick is labelled, but the 200 px one is not,
            // since it is not below 180, and that tick ends the loop.
            for (double posGrid = 0.0; !stop; posGrid += grid)
            {
                double dist = posGrid * pixelDist;
                double width = 3;
                if (gridCounter > 0 && (gridCounter % gridIdx == 0))
                {
                    if (dist < h / 2 - 20)
                    {
                        width = 8;
                        // The suffix is m when the shared distance-unit setting equals Meters and
                        // ft otherwise; posGrid is printed as is, with one decimal.
                        FormattedText ft = new FormattedText(ElleVo.Common.Units.Length.DistanceUnitOfMeasureCode == ElleVo.Common.Units.LengthUnit.Meters ? $"{posGrid:0.0}m" : $"{posGrid:0.0}ft", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 16 / 1.2, Brushes.Black);
                        // Labels the tick below the centre and its mirror above, each shifted 10
                        // px up.
                        dc.DrawText(ft, new Point(width + 2, dist - 10));
                        dc.DrawText(ft, new Point(width + 2, -dist - 10));
                    }
                }
                dc.DrawLine(gridPen, new Point(-width, dist), new Point(width, dist));
                dc.DrawLine(gridPen, new Point(-width, -dist), new Point(width, -dist));
                stop = dist > (h / 2 - width);

                gridCounter++;
            }

            // draw the x-axis
            dc.DrawLine(gridPen, new Point(-w / 2, 0), new Point(w / 2, 0));


            gridCounter = 0;
            stop = false;
            // Same walk along the x-axis: minor ticks 2 px, major ticks 6 px, no labels, ending
            // after the first tick past w/2 minus its width.
            for (double posGrid = 0.0; !stop; posGrid += grid)
            {
                double dist = posGrid * pixelDist;
                double width = 2;
                if (gridCounter > 0 && (gridCounter % gridIdx == 0))
                {
                    width = 6;
                }

                dc.DrawLine(gridPen, new Point(dist, -width), new Point(dist, width));
                dc.DrawLine(gridPen, new Point(-dist, -width), new Point(-dist, width));
                stop = dist > (w / 2 - width);

                gridCounter++;
            }
            // An exception anywhere in the data drawing is caught below and ends drawing for this
            // frame; the grid and anything already drawn stay on screen.
            try
            {
                // draw the track
                if (XYData != null)
                {
                    // Each point becomes a 10 px wide X centred on its scaled position.
                    foreach (var xyPt in XYData)
                    {
                        double pixX = xyPt.X * pixelDist;
                        double pixY = xyPt.Y * pixelDist;

                        dc.DrawGeometry(null, dataPen, new LineGeometry(new Point(pixX + 5, pixY + 5), new Point(pixX - 5, pixY - 5)));
                        dc.DrawGeometry(null, dataPen, new LineGeometry(new Point(pixX - 5, pixY + 5), new Point(pixX + 5, pixY - 5)));
                    }
                }

                // draw the LOPS...

                if (ErrorEllipseList != null)
                {
                    foreach (var ellipse in ErrorEllipseList)
                    {
                        // An ellipse with a zero axis is skipped along with its label, but its
                        // index still counts, so later entries keep their colour and label row.
                        if (ellipse.aAxis != 0 && ellipse.bAxis != 0)
                        {
                            // Colour comes from the list position; IndexOf returns the first equal
                            // entry, so a duplicate shares that entry's colour and label row.
                            Brush brush = PlotBrush(ErrorEllipseList.IndexOf(ellipse));
                            Pen pen = new Pen(brush, 2.0);
                            // The centre takes lonOffset as x and latOffset as y, and both
                            // semi-axes use the grid's pixelDist.
                            EllipseGeometry geo = new EllipseGeometry(
                                new Point(ellipse.lonOffset * pixelDist, ellipse.latOffset * pixelDist),
                                ellipse.aAxis * pixelDist,
                                 ellipse.bAxis * pixelDist);
                            // The rotation is given in degrees and is applied around the ellipse
                            // centre.
                            geo.Transform = new RotateTransform(ellipse.rotation, geo.Center.X, geo.Center.Y);
                            dc.DrawGeometry(null, pen, geo);
                            if (ellipse.name != string.Empty)
                            {
                                // The label uses a clone at 60% opacity so the pen, which holds
                                // the original brush, stays fully opaque.
                                Brush whiteBrush = brush.Clone();
                                whiteBrush.Opacity = 0.6;
                                FormattedText ft = new FormattedText(ellipse.name,
                                System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 16/1.2, whiteBrush);
                                // Labels stack 14 px apart down the left edge, starting at the
                                // horizontal centre line for index 0.
                                dc.DrawText(ft, new Point(-w / 2 + 10, 14 * ErrorEllipseList.IndexOf(ellipse)));
                            }
                        }
                    }
                }

                // Circles come from the canvas's own rangeCircleList field and are skipped when
                // the radius is 0. Their labels sit 60 px in from the right edge, one 14 px row
                // per list index, starting at the top.
                if (rangeCircleList != null)
                {
                    foreach (var rangeCircle in rangeCircleList)
                    {
                        if (rangeCircle.radius != 0)
                        {
                            Brush brush = PlotBrush(rangeCircleList.IndexOf(rangeCircle));
                            Pen rangeCirclePen = new Pen(brush, 1.4);
                            EllipseGeometry geo = new EllipseGeometry(
                                new Point(
                                    rangeCircle.xOffset * pixelDist,
                                    rangeCircle.yOffset * pixelDist),
                                rangeCircle.radius * pixelDist,
                                rangeCircle.radius * pixelDist);
                            dc.DrawGeometry(null, rangeCirclePen, geo);
                            Brush whiteBrush = brush.Clone();
                            whiteBrush.Opacity = 0.6;
                            FormattedText ft = new FormattedText(rangeCircle.name,
                                System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 16 / 1.2, whiteBrush);
                            // Unlike the ellipse labels, range labels are drawn whatever the name
                            // holds.
                            dc.DrawText(ft, new Point(w / 2 - 60, -h / 2 + 14 * rangeCircleList.IndexOf(rangeCircle)));
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps a list index to a new brush: indexes 0 to 7 each get their own colour, and any
        /// other index, negative included, gets Fuchsia. Because each call makes a new brush,
        /// callers can change or clone it without affecting other items.
        /// </summary>
        public static System.Windows.Media.SolidColorBrush PlotBrush(int index)
        {
            if (index == 0)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Cyan);
            }
            if (index == 1)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.HotPink);
            }
            if (index == 2)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Yellow);
            }
            if (index == 3)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGreen);
            }
            if (index == 4)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.BlueViolet);
            }
            if (index == 5)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.AliceBlue);
            }
            if (index == 6)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
            }
            if (index == 7)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Indigo);
            }
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Fuchsia);
        }

    }

}
