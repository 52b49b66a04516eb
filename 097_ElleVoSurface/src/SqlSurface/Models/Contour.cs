/*
 * Turns a terrain model's elevation grid into contour polylines. CreateContours resamples the grid
 * at a coarser pitch set by the configuration's grid spacing, builds evenly spaced elevation
 * levels that span the sampled range, and passes both to the Conrec routine. Conrec reports line
 * segments through a renderer callback, which files them into one hash set per level.
 * SortSegments2 then chains each level's segments end to end into point lists and returns them as
 * (level, points) pairs. CreateRegionRings runs the same steps on a 0/1 mask of the cells that
 * hold a value. Segment endpoints are matched within a small tolerance, not by exact equality.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;

using ElleVo.Common;
using ElleVo.Common.Conrec;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.DTM;

namespace ElleVo.Surface.SqlSurface.Models
{
    public static class Contour
    {
        /// <summary>
        /// Returns null when dtm is null or when the configured spacing rounds to less than one DTM
        /// cell. Otherwise it returns a list, which may be empty.
        /// </summary>
        public static IList<Tuple<double, IList<System.Windows.Point>>> CreateContours(ContourConfiguration configuration, IDtm dtm)
        {
            if (dtm == null)
            {
                return null;
            }

            var timer = new Stopwatch();
            
            timer.Start();
            
            // The smaller of the two cell sizes is the unit for the multiplier, so the resampling
            // step is measured against the finer axis.
            double gridSpacingValue = Math.Min(dtm.GridData.CellSizeX, dtm.GridData.CellSizeY);

            // Number of DTM cells per sample. Example: a spacing of 40 over 10-unit cells gives 4,
            // and 40 over 15 gives 2.67, which rounds to 3. Banker's rounding sends 2.5 to 2 and
            // 0.5 to 0.
            int multiplier =
                    (int)Math.Round(
                        configuration.GridSpacing.Projected2DValue /
                        Common.Units.Length.FromProjected2D(gridSpacingValue).Projected2DValue,
                        0,
                        MidpointRounding.ToEven);

            // A spacing under about half a cell rounds to 0, and the divisions that follow need a
            // non-zero multiplier.
            if (multiplier == 0)
            {
                return null;
            }

            // Integer division drops leftover cells at the far edge. Example: 101 cells with a
            // multiplier of 4 gives 25 samples.
            int xCount = dtm.GridData.CellCountX / multiplier;
            int yCount = dtm.GridData.CellCountY / multiplier;
            double minX = dtm.GridData.MinX;
            double minY = dtm.GridData.MinY;
            // Both directions use the same multiplier, so non-square cells keep their aspect
            // ratio.
            double cellSizeX = dtm.GridData.CellSizeX * multiplier;
            double cellSizeY = dtm.GridData.CellSizeY * multiplier;

            // create x axis array
            var xAxis = new List<double>();
            // The axis values must equal the coordinates sampled below, because Conrec places
            // segments by these arrays.
            for (int i = 0; i < xCount; i++)
            {
                xAxis.Add(minX + (i * cellSizeX));
            }

            //create y axis array
            var yAxis = new List<double>();
            for (int i = 0; i < yCount; i++)
            {
                yAxis.Add(minY + (i * cellSizeY));
            }

            // Despite their names, these track the highest and lowest sampled elevation, not X
            // coordinates.
            var xMax = double.MinValue;
            var xMin = double.MaxValue;

            var points = new double[xCount, yCount];

            for (var x = 0; x < xCount; x++)
            {
                for (var y = 0; y < yCount; y++)
                {
                    // Indexed [x, y], the same order as xAxis and yAxis in the Conrec call.
                    points[x, y] = dtm.GridData.Interpolate(minX + (x * cellSizeX), minY + (y * cellSizeY));

                    if (points[x, y] > xMax)
                    {
                        xMax = points[x, y];
                    }

                    if (points[x, y] < xMin)
                    {
                        xMin = points[x, y];
                    }
                }
            }

            var interval = configuration.Interval.ElevationValue;

            // Snaps the range outward to whole multiples of the interval. Rounding to 14 places
            // strips floating error from the multiplication. Example: with interval 20, a maximum
            // of 137.4 and a minimum of 12.1 become 140 and 0.
            xMax = Math.Round(interval * (int)Math.Ceiling(xMax / interval), 14);
            xMin = Math.Round(interval * (int)Math.Floor(xMin / interval), 14);

            // create levels array
            int nClasses = (int)((xMax - xMin) / interval);
            // Example: 0 to 140 in steps of 20 gives 7 classes and 8 levels (0, 20, …, 140). A
            // flat grid whose value is a multiple of the interval gives a single level.
            var levels = new double[nClasses + 1];

            for (int i = 0; i <= nClasses; i++)
            {
                levels[i] = xMin + (i * interval);
            }

            timer.Stop();
            timer.Reset();
            
            timer.Start();

            // Segments are kept per level in a HashSet, so a segment reported twice with the same
            // endpoints in the same order is stored once.
            var segments = new Dictionary<double, HashSet<Tuple<Point, Point>>>();
            Conrec.RendererDelegate renderer = ((x1, y1, x2, y2, z) =>
            {
                // Level 0 is never stored, so no contour is drawn at elevation zero. In
                // CreateRegionRings this leaves only the level-1 segments.
                if (z != 0)
                {
                    if (segments.ContainsKey(z))
                    {
                        segments[z].Add(new Tuple<Point, Point>(new Point(x1, y1), new Point(x2, y2)));
                    }
                    else
                    {
                        segments.Add(z, new HashSet<Tuple<Point, Point>>());
                        segments[z].Add(new Tuple<Point, Point>(new Point(x1, y1), new Point(x2, y2)));
                    }
                }
            });

            // Conrec calls the renderer once for each segment where a level crosses a cell,
            // passing its two endpoints and the level.
            Common.Conrec.Conrec.Contour(points, xAxis.ToArray(), yAxis.ToArray(), levels, renderer);
            
            timer.Stop();
            timer.Reset();
            
            timer.Start();
            
            // Chains the collected segments into polylines. This empties the sets in segments.
            var retValue = SortSegments2(segments);

            timer.Stop();

            timer.Reset();

            return retValue;
        }

        /// <summary>
        /// Traces where grid cells change between having an elevation and being NaN. It works at
        /// full DTM resolution, with no resampling multiplier.
        /// </summary>
        public static void CreateRegionRings(IDtm dtm)
        {
            var timer = new Stopwatch();
            
            timer.Start();

            int cellCountX = dtm.GridData.CellCountX;
            int cellCountY = dtm.GridData.CellCountY;
            double minX = dtm.GridData.MinX;
            double minY = dtm.GridData.MinY;
            double cellSizeX = dtm.GridData.CellSizeX;
            double cellSizeY = dtm.GridData.CellSizeY;

            // create x axis array
            var xAxis = new List<double>();
            for (int i = 0; i < cellCountX; i++)
            {
                xAxis.Add(minX + (i * cellSizeX));
            }

            //create y axis array
            var yAxis = new List<double>();
            for (int i = 0; i < cellCountY; i++)
            {
                yAxis.Add(minY + (i * cellSizeY));
            }

            var points = new double[cellCountX, cellCountY];

            for (var x = 0; x < cellCountX; x++)
            {
                for (var y = 0; y < cellCountY; y++)
                {
                    // Each cell is 0 for NaN and 1 otherwise, so the grid's only change in value
                    // lies between cells with and without data.
                    points[x, y] = double.IsNaN(dtm.GridData[x, y]) ? 0 : 1;
                }
            }

            // Only level 1 survives the renderer's zero filter.
            double[] levels = new double[] { 0, 1 };

            timer.Stop();
            timer.Reset();
            
            timer.Start();
            
            var segments = new Dictionary<double, HashSet<Tuple<Point, Point>>>();
            Conrec.RendererDelegate renderer = ((x1, y1, x2, y2, z) =>
            {
                if (z != 0)
                {
                    if (segments.ContainsKey(z))
                    {
                        segments[z].Add(new Tuple<Point, Point>(new Point(x1, y1), new Point(x2, y2)));
                    }
                    else
                    {
                        segments.Add(z, new HashSet<Tuple<Point, Point>>());
                        segments[z].Add(new Tuple<Point, Point>(new Point(x1, y1), new Point(x2, y2)));
                    }
                }
            });

            Common.Conrec.Conrec.Contour(points, xAxis.ToArray(), yAxis.ToArray(), levels, renderer);

            timer.Stop();
            timer.Reset();

            timer.Start();
            SortSegments2(segments);

            timer.Stop();
            timer.Reset();
        }

        /// <summary>
        /// Tolerance for FindConnectedSegment and FindConnectedSegment2. Both coordinates must
        /// differ by less than 1e-10 for two endpoints to count as the same point.
        /// </summary>
        private static double epsilon = 0.0000000001;

        /// <summary>
        /// Same chaining as SortSegments2, but it takes one flat set of segments that carry their
        /// level in Item3 and groups them by that level first.
        /// </summary>
        private static IList<Tuple<double, IList<System.Windows.Point>>> SortSegments(HashSet<Tuple<System.Windows.Point, System.Windows.Point, double>> allSegments)
        {
            var polyLinePoints = new List<System.Windows.Point>();
            var rings = new List<Tuple<double, IList<System.Windows.Point>>>();

            int numRemoved = 0;
            var path = new Stack<System.Windows.Point>();
            var path2 = new List<System.Windows.Point>();

            // Split into groups by Z value, then sort within the Z groups
            foreach (var zGroup in allSegments.GroupBy(i => i.Item3))
            {
                // Copies the group, so removing chained segments leaves allSegments untouched.
                var segments = new HashSet<Tuple<System.Windows.Point, System.Windows.Point, double>>(zGroup);

                path.Clear();
                path2.Clear();

                Tuple<System.Windows.Point, System.Windows.Point, double> start = null;
                int numLinesLeft = segments.Count;
                System.Windows.Point point = new Point();

                while (numLinesLeft > 0)
                {
                    Tuple<System.Windows.Point, System.Windows.Point, double> forward = null;
                    Tuple<System.Windows.Point, System.Windows.Point, double> backward = null;

                    // retrace steps back
                    if (start != null)
                    {
                        point = path.Peek();
                        bool reverse;
                        forward = FindConnectedSegment(segments, point, out reverse);
                        if (forward != null)
                        {
                            path.Push(reverse ? forward.Item1 : forward.Item2);
                            numRemoved++;
                            segments.Remove(forward);
                            numLinesLeft--;
                        }

                        // extend out axis
                        point = path2.Any() ? path2.Last() : path.Last();
                        backward = FindConnectedSegment(segments, point, out reverse);
                        if (backward != null)
                        {
                            path2.Add(reverse ? backward.Item1 : backward.Item2);
                            numRemoved++;
                            segments.Remove(backward);
                            numLinesLeft--;
                        }
                    }

                    if ((forward == null && backward == null) || numLinesLeft == 0)
                    {
                        if (numRemoved > 0 && start != null)
                        {
                            rings.Add(new Tuple<double, IList<System.Windows.Point>>(start.Item3, path.Concat(path2).ToList()));
                            path.Clear();
                            path2.Clear();
                            numRemoved = 0;
                        }

                        if (numLinesLeft > 0)
                        {
                            start = segments.First();
                            path.Push(segments.First().Item1);
                            path.Push(segments.First().Item2);
                            numRemoved += 2;
                            segments.Remove(start);
                            numLinesLeft--;
                        }
                    }
                }
            }

            return rings;
        }

        /// <summary>
        /// For each level, highest first, it takes an arbitrary seed segment and grows a chain from
        /// both of its ends, one point per end per pass. When neither end finds a matching segment,
        /// it emits the chain and seeds a new one. It removes segments from the caller's sets as it
        /// consumes them. Matching scans the whole set, so each level costs time proportional to
        /// the square of its segment count. On a closed contour the first and last output points
        /// coincide.
        /// </summary>
        private static IList<Tuple<double, IList<System.Windows.Point>>> SortSegments2(Dictionary<double, HashSet<Tuple<System.Windows.Point, System.Windows.Point>>> allSegments)
        {
            var polyLinePoints = new List<System.Windows.Point>();
            var rings = new List<Tuple<double, IList<System.Windows.Point>>>();

            int numRemoved = 0;
            var path = new Stack<System.Windows.Point>();
            var path2 = new List<System.Windows.Point>();

            // Split into groups by Z value, then sort within the Z groups
            foreach (var zGroup in allSegments.Keys.OrderByDescending(i => i))
            {
                var segments = allSegments[zGroup];

                path.Clear();
                path2.Clear();

                Tuple<System.Windows.Point, System.Windows.Point> start = null;
                int numLinesLeft = segments.Count;
                System.Windows.Point point = new Point();

                // The loop keeps going while segments remain or a chain is still waiting to be
                // emitted.
                while (numLinesLeft > 0 || numRemoved > 0)
                {
                    Tuple<System.Windows.Point, System.Windows.Point> forward = null;
                    Tuple<System.Windows.Point, System.Windows.Point> backward = null;

                    // retrace steps back
                    if (start != null)
                    {
                        // The top of the stack is the forward tip of the chain, which starts as
                        // the seed's Item2.
                        point = path.Peek();
                        bool reverse;
                        forward = FindConnectedSegment2(segments, point, out reverse);
                        if (forward != null)
                        {
                            // When reverse is true the match was on Item2, so the segment's other
                            // end, Item1, becomes the new tip.
                            path.Push(reverse ? forward.Item1 : forward.Item2);
                            numRemoved++;
                            segments.Remove(forward);
                            numLinesLeft--;
                        }

                        // extend out axis
                        point = path2.Any() ? path2.Last() : path.Last();
                        // Enumerating a Stack runs from top to bottom, so path.Last() is the
                        // bottom item, the seed's Item1. Once path2 has points, its last one is
                        // the backward tip.
                        backward = FindConnectedSegment2(segments, point, out reverse);
                        if (backward != null)
                        {
                            path2.Add(reverse ? backward.Item1 : backward.Item2);
                            numRemoved++;
                            segments.Remove(backward);
                            numLinesLeft--;
                        }
                    }

                    // A chain ends when neither end grew this pass or when no segments are left.
                    if ((forward == null && backward == null) || numLinesLeft == 0)
                    {
                        if (numRemoved > 0 && start != null)
                        {
                            // The stack enumerates from tip to seed, so appending path2 gives one
                            // continuous run. Example: seed A-B, forward adds C then D, backward
                            // adds Z: D, C, B, A, Z.
                            rings.Add(new Tuple<double, IList<System.Windows.Point>>(zGroup, path.Concat(path2).ToList()));
                            path.Clear();
                            path2.Clear();
                            numRemoved = 0;
                        }

                        if (numLinesLeft > 0)
                        {
                            // Starts a new chain from any remaining segment, with both of its
                            // points already placed.
                            start = segments.First();
                            path.Push(segments.First().Item1);
                            path.Push(segments.First().Item2);
                            numRemoved += 2;
                            segments.Remove(start);
                            numLinesLeft--;
                        }
                    }
                }
            }

            return rings;
        }

        /// <summary>
        /// Does a linear scan and returns the first segment that has either endpoint within epsilon
        /// of point. Sets reverse when the match was Item2. Returns null when nothing matches.
        /// </summary>
        private static Tuple<System.Windows.Point, System.Windows.Point, double> FindConnectedSegment(
            HashSet<Tuple<System.Windows.Point, System.Windows.Point, double>> segments,
            System.Windows.Point point,
            out bool reverse)
        {
            reverse = false;

            foreach (var segment in segments)
            {
                var xDiff = Math.Abs(point.X - segment.Item1.X);
                var yDiff = Math.Abs(point.Y - segment.Item1.Y);

                if (xDiff < epsilon && yDiff < epsilon)
                {
                    return segment;
                }

                xDiff = Math.Abs(point.X - segment.Item2.X);
                yDiff = Math.Abs(point.Y - segment.Item2.Y);

                if (xDiff < epsilon && yDiff < epsilon)
                {
                    reverse = true;
                    return segment;
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as FindConnectedSegment, over two-point segments.
        /// </summary>
        private static Tuple<System.Windows.Point, System.Windows.Point> FindConnectedSegment2(
            HashSet<Tuple<System.Windows.Point, System.Windows.Point>> segments,
            System.Windows.Point point,
            out bool reverse)
        {
            reverse = false;

            foreach (var segment in segments)
            {
                var xDiff = Math.Abs(point.X - segment.Item1.X);
                var yDiff = Math.Abs(point.Y - segment.Item1.Y);

                if (xDiff < epsilon && yDiff < epsilon)
                {
                    return segment;
                }

                xDiff = Math.Abs(point.X - segment.Item2.X);
                yDiff = Math.Abs(point.Y - segment.Item2.Y);

                if (xDiff < epsilon && yDiff < epsilon)
                {
                    reverse = true;
                    return segment;
                }
            }

            return null;
        }

        /// <summary>
        /// Indexes each segment under both of its endpoints, oriented so Item1 is the indexed
        /// point, then walks from point to point appending segment ends. It emits a ring whenever
        /// the current point has no entry. Levels are processed in ascending order.
        /// </summary>
        private static IList<Tuple<double, IList<System.Windows.Point>>> SortSegments3(Dictionary<double, HashSet<Tuple<System.Windows.Point, System.Windows.Point>>> allSegments)
        {
            var polyLinePoints = new List<System.Windows.Point>();
            var rings = new List<Tuple<double, IList<System.Windows.Point>>>();
            var path = new List<System.Windows.Point>();

            foreach (var zGroup in allSegments.Keys.OrderBy(i=>i))
            {
                var group = allSegments[zGroup];
                // Keys are compared with PointComparer, which treats points within 1e-6 on both
                // axes as equal.
                var segmentDictionary = new Dictionary<System.Windows.Point, HashSet<Tuple<System.Windows.Point, System.Windows.Point>>>(
                    new PointComparer());

                foreach (var segment in group)
                {
                    if (!segmentDictionary.ContainsKey(segment.Item1))
                    {
                        segmentDictionary.Add(segment.Item1, new HashSet<Tuple<System.Windows.Point, System.Windows.Point>>());
                        segmentDictionary[segment.Item1].Add(new Tuple<Point, Point>(segment.Item1, segment.Item2));
                    }
                    else
                    {
                        segmentDictionary[segment.Item1].Add(new Tuple<Point, Point>(segment.Item1, segment.Item2));
                    }

                    if (!segmentDictionary.ContainsKey(segment.Item2))
                    {
                        segmentDictionary.Add(segment.Item2, new HashSet<Tuple<System.Windows.Point, System.Windows.Point>>());
                        segmentDictionary[segment.Item2].Add(new Tuple<Point, Point>(segment.Item2, segment.Item1));
                    }
                    else
                    {
                        segmentDictionary[segment.Item2].Add(new Tuple<Point, Point>(segment.Item2, segment.Item1));
                    }
                }

                // initialize the polyline with the first segment's points
                foreach (var segment in segmentDictionary.First().Value)
                {
                    path.Add(segment.Item1);
                    path.Add(segment.Item2);
                }

                var count = group.Count;

                // step over the number of segments that define the polyline
                // after the first initial segment
                count -= 2;
                var point = path.Last();

                while (count > 0)
                {

                    if (segmentDictionary.ContainsKey(point))
                    {
                        foreach (var segment in segmentDictionary[point])
                        {
                            path.Add(segment.Item1);
                            path.Add(segment.Item2);
                            count--;
                            point = path.Last();
                        }
                    }
                    else
                    {
                        rings.Add(new Tuple<double, IList<Point>>(zGroup, path));
                        path.Clear();

                        // start with another segment
                        // typically this means there are "islands" so on a connected shape
                        // a segment was orphaned during the contouring
                        point =
                            segmentDictionary.First(i => i.Value != null).Key;
                    }
                    
                }
            }
            
            return rings;
        }
    }

    /// <summary>
    /// Compares points within a 1e-6 tolerance on each axis.
    /// </summary>
    class PointComparer : IEqualityComparer<Point>
    {
        public bool IsReverse { get; set; }

        private static double epsilon = 0.000001;

        public bool Equals(Point p1, Point p2)
        {
            var xDiff = Math.Abs(p1.X - p2.X);
            var yDiff = Math.Abs(p1.Y - p2.Y);

            if (xDiff < epsilon && yDiff < epsilon)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The hash combines the exact X and Y values through Tuple.
        /// </summary>
        public int GetHashCode(Point p)
        {
            var tuple = new Tuple<Double, Double>(p.X, p.Y);
            return tuple.GetHashCode();
        }
    }
}
