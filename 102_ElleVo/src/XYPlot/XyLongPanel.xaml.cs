/*
 * Draws line plots on xyCanvas as WPF Path children, replacing the previous ones on each call.
 * DrawTimeXY plots the Y and X parts of a timed point list against time, with red X markers on
 * gated points. DrawLongXY plots points against their X distance along a line from startLine to
 * endLine and draws that line as a reference. Both map values at canvasHeight / verticalRange
 * pixels per unit with zero at mid-height; the wheel-adjusted verticalRange takes effect on the
 * next draw call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using XYPlot.Models;

namespace XYPlot
{
    /// <summary>
    /// Interaction logic for XYLongPanel.xaml
    /// </summary>
    public partial class XYLongPanel : UserControl
    {
        /// <summary>
        /// Value span that fills the full control height; the wheel changes it in 0.5 steps between
        /// 0.5 and 40.5.
        /// </summary>
        private double verticalRange = 10.0;

        public XYLongPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Takes the first and last entries as the time span, so points must come in time order.
        /// That span maps to the width minus 20 px, starting 5 px from the left.
        /// </summary>
        public void DrawTimeXY(List<TimePoint> txyList)
        {
            // Removes only Path children, one per pass until none remain, so other elements on the
            // canvas stay.
            while (xyCanvas.Children.OfType<Path>().Count() > 0)
            {
                xyCanvas.Children.Remove(xyCanvas.Children.OfType<Path>().First());
            }
            // The status text is set before the checks below, so the point count shows even when
            // nothing is drawn.
            statusBlock.Text = string.Format($"Vertical: {verticalRange:0.0} Points: {txyList.Count}");

            // A line needs at least two points.
            if (txyList.Count < 2)
            {
                return;
            }

            // The size is read from this control, not from xyCanvas.
            double canvasWidth = ActualWidth;
            double canvasHeight = ActualHeight;

            if (canvasWidth == 0.0 || canvasHeight == 0.0)
            {
                return;
            }

            TimeSpan totalTime = txyList.Last().time - txyList.First().time;
            DateTime firstTime = txyList.First().time;
            // Example: a width of 520 and 60 s of data give (520-20)/60 ≈ 8.33 px per second.
            double horizontalScale = (canvasWidth - 20) / totalTime.TotalSeconds;
            // Example: height 200 and range 10 give 20 px per unit, so a value of 2.5 lands at 150
            // px, below the middle because y grows downward.
            double verticalScale = canvasHeight / verticalRange;

            StreamGeometry txGeometry = new StreamGeometry();
            using (StreamGeometryContext ctx = txGeometry.Open())
            {
                int idx = 0;
                foreach (var txy in txyList)
                {
                    var pt = txy.point;
                    // The green trace plots each point's Y; the violet trace below uses X with the
                    // same scales.
                    Point tx = new Point(5 + (txy.time - firstTime).TotalSeconds * horizontalScale, pt.Y * verticalScale + canvasHeight / 2);
                    if (idx == 0)
                    {
                        // The first point opens an unfilled, open figure, and each later point
                        // adds a stroked segment.
                        ctx.BeginFigure(tx, false, false);
                    }
                    else
                    {
                        ctx.LineTo(tx, true, false);
                    }
                    idx++;
                }
                // Closing the context commits the figure into the geometry before it goes to a
                // Path.
                ctx.Close();
            }
            xyCanvas.Children.Add(new Path()
            {   
                Data = txGeometry,
                Stroke = Brushes.LightGreen
            });

            StreamGeometry tyGeometry = new StreamGeometry();
            using (StreamGeometryContext ctx = tyGeometry.Open())
            {
                int idx = 0;
                foreach (var txy in txyList)
                {
                    var pt = txy.point;
                    Point ty = new Point(5 + (txy.time - firstTime).TotalSeconds * horizontalScale, pt.X * verticalScale + canvasHeight / 2);
                    if (idx == 0)
                    {
                        ctx.BeginFigure(ty, false, false);
                    }
                    else
                    {
                        ctx.LineTo(ty, true, false);
                    }
                    idx++;
                }
                ctx.Close();
            }
            xyCanvas.Children.Add(new Path()
            { 
                Data = tyGeometry,
                Stroke = Brushes.Violet
            });

            // Each gated point gets a 6 px red X over the violet trace, drawn as two separate
            // two-point figures so the strokes do not join.
            StreamGeometry outliersTyGeometry = new StreamGeometry();
            using (StreamGeometryContext ctx = outliersTyGeometry.Open())
            {
                foreach (var txy in txyList)
                {
                    if (txy.gated)
                    {
                        var pt = txy.point;
                        Point ty = new Point(5 + (txy.time - firstTime).TotalSeconds * horizontalScale, pt.X * verticalScale + canvasHeight / 2);
                        ctx.BeginFigure(ty + new Vector(3,3), false, false);
                        ctx.LineTo(ty + new Vector(-3, -3), true, false);
                        ctx.BeginFigure(ty + new Vector(-3, 3), false, false);
                        ctx.LineTo(ty + new Vector(3, -3), true, false);

                    }
                }
                ctx.Close();
            }
            xyCanvas.Children.Add(new Path()
            {
                Data = outliersTyGeometry,
                Stroke = Brushes.Red
            });

            // The same markers, placed over the green trace.
            StreamGeometry outliersTxGeometry = new StreamGeometry();
            using (StreamGeometryContext ctx = outliersTxGeometry.Open())
            {
                foreach (var txy in txyList)
                {
                    if (txy.gated)
                    {
                        var pt = txy.point;
                        Point tx = new Point(5 + (txy.time - firstTime).TotalSeconds * horizontalScale, pt.Y * verticalScale + canvasHeight / 2);

                        ctx.BeginFigure(tx + new Vector(3, 3), false, false);
                        ctx.LineTo(tx + new Vector(-3, -3), true, false);
                        ctx.BeginFigure(tx + new Vector(-3, 3), false, false);
                        ctx.LineTo(tx + new Vector(3, -3), true, false);

                    }
                }
                ctx.Close();
            }
            xyCanvas.Children.Add(new Path()
            { 
                Data = outliersTxGeometry,
                Stroke = Brushes.Red
            });

        }


        /// <summary>
        /// Horizontal position is distance along X from startLine.X, scaled so endLine.X lands 15
        /// px from the right edge. statStr is shown as given. There is no minimum point count, and
        /// the reference line is drawn regardless.
        /// </summary>
        public void DrawLongXY(List<Point> xyList, Point startLine, Point endLine, string statStr)
        {
            while (xyCanvas.Children.OfType<Path>().Count() > 0)
            {
                xyCanvas.Children.Remove(xyCanvas.Children.OfType<Path>().First());
            }
            statusBlock.Text = statStr;

            double canvasWidth = ActualWidth;
            double canvasHeight = ActualHeight;

            if (canvasWidth == 0.0 || canvasHeight == 0.0)
            {
                return;
            }
            double totalDist = endLine.X - startLine.X;
            double startDist = startLine.X;

            // Width minus 20 over the X span: a width of 520 and X running from 100 to 350 give 2
            // px per unit.
            double horizontalScale = (canvasWidth - 20) / totalDist;
            double verticalScale = canvasHeight / verticalRange;

            StreamGeometry xyGeometry = new StreamGeometry();
            using (StreamGeometryContext ctx = xyGeometry.Open())
            {
                bool first = true;
                foreach (var pt in xyList)
                {
                    Point trackPt = new Point(5 + (pt.X - startDist) * horizontalScale, pt.Y * verticalScale + canvasHeight / 2);
                    if (first)
                    {
                        first = false;
                        ctx.BeginFigure(trackPt, false, false);
                    }
                    else
                    {
                        ctx.LineTo(trackPt, true, false); // Draws a red line.
                    }
                }
                ctx.Close();
            }
            xyCanvas.Children.Add(new Path() {
                    Data = xyGeometry, 
                    Stroke = Brushes.Red
                }
            );

            // Draw the lines
            StreamGeometry linesGeometry = new StreamGeometry();
            using (StreamGeometryContext ctx = linesGeometry.Open())
            {
                // The reference line uses the same mapping as the track, so it runs from x 5 to
                // the width minus 15.
                Point trackPt = new Point(5 + (startLine.X - startDist) * horizontalScale, startLine.Y * verticalScale + canvasHeight / 2);
                ctx.BeginFigure(trackPt, false, false);
                Point linePt = new Point(5 + (endLine.X - startDist) * horizontalScale, endLine.Y * verticalScale + canvasHeight / 2);
                ctx.LineTo(linePt, true, false);
                ctx.Close();
            }
            xyCanvas.Children.Add(new Path()
                {
                Data = linesGeometry, 
                Stroke = Brushes.Blue}
            );
        }

        /// <summary>
        /// Changes only verticalRange and redraws nothing, so the new range shows on the next
        /// DrawTimeXY or DrawLongXY call. Wheel up widens the range, which shrinks the traces.
        /// </summary>
        private void Border_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                if (verticalRange < 40.5)
                {
                    verticalRange += 0.5;
                }
            }
            else
            {
                if (verticalRange > 0.5)
                {
                    verticalRange -= 0.5;
                }
            }
        }
    }
}
