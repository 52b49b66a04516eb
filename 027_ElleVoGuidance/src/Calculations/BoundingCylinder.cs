/*
 * Finds the closest approach between two 3D polylines by grouping each line's vertices into
 * near-straight runs ("cylinders") and then searching only the best pair of runs.
 * CylinderSegment.Create walks forward from Start and predicts each vertex along the heading of
 * the run's first edge. It ends the run at the last vertex that lies within Radius of its
 * prediction. BoundingCylinder.Create chains these runs, each one starting at the previous run's
 * End, so neighbouring runs share one vertex. Line3dAlgorithms first picks the pair of runs whose
 * end-to-end chords are closest, then compares the real edges inside those two runs;
 * LineToLineBruteForce compares every edge pair of both lines instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace ElleVo.Guidance.Calculations
{
    /// <summary>
    /// Each overload returns at least one segment, because the first one is built and added before
    /// the loop tests anything.
    /// </summary>
    public static class BoundingCylinder
    {
        /// <summary>
        /// For a two-point line the first segment becomes 0→1 and the loop never runs, giving one
        /// segment. The End passed in is line.Count, which CylinderSegment.Create lowers to Count-1
        /// when a run reaches the last vertex without breaking.
        /// </summary>
        public static IList<CylinderSegment> Create(IList<Point3D> line, double radius)
        {
            List<CylinderSegment> segments = new List<CylinderSegment>();

            CylinderSegment segment = new CylinderSegment(radius, 0, line.Count);
            segment.Create(line);
            segments.Add(segment);

            // The next run starts on the vertex where this one ended, so consecutive segments
            // share that vertex and together their edges cover the line without gaps.
            var index = segment.End;

            // Stops once a run reaches the last vertex (Count-1). Every run built here ends at
            // least one vertex past its Start, so index strictly grows and the loop ends.
            while (index < line.Count - 1)
            {
                var cylinderSegment = new CylinderSegment(radius, index, line.Count);

                if (cylinderSegment != null)
                {
                    cylinderSegment.Create(line);
                    index = cylinderSegment.End;

                    segments.Add(cylinderSegment);
                }
                else
                {
                    index = index + 1;
                }
            }

            return segments;
        }

        /// <summary>
        /// Chains runs the same way as the overload above, beginning at start and stopping once a
        /// run's End reaches end - 1. CylinderSegment.Create still scans toward the last point of
        /// the list, so a run is not clipped at end.
        /// </summary>
        public static IList<CylinderSegment> Create(IList<Point3D> line, int start, int end, double radius)
        {
            List<CylinderSegment> segments = new List<CylinderSegment>();

            CylinderSegment segment = new CylinderSegment(radius, start, end);           
            segment.Create(line);
            segments.Add(segment);

            var index = segment.End;

            while (index < end - 1)
            {
                var cylinderSegment = new CylinderSegment(radius, index, end - start);

                if(cylinderSegment != null)
                {
                    cylinderSegment.Create(line);
                    index = cylinderSegment.End;

                    segments.Add(cylinderSegment);
                }
                else
                {
                    index = index + 1;
                }                
            }

            return segments;
        }
    }

    /// <summary>
    /// One run of consecutive vertex indices, Start..End inclusive, that stays within Radius of a
    /// straight axis along its first edge. The parameterless constructor leaves Indicies null, so
    /// such an instance must not be passed to Create or GetClosestPoints.
    /// </summary>
    public class CylinderSegment
    {
        public CylinderSegment()
        {

        }

        /// <summary>
        /// End here is only a fallback: Create overwrites it unless the scan reaches the last point
        /// without leaving the cylinder.
        /// </summary>
        public CylinderSegment(double radius, int start, int end)
        {
            Radius = radius;
            Indicies = new List<int>();
            Start = start;           
            End = end;
        }

        /// <summary>
        /// Filled by Create with contiguous, ascending indices from Start to End; GetClosestPoints
        /// turns each consecutive pair into one polyline edge.
        /// </summary>
        public IList<int> Indicies { get; set; }

        public double Radius { get; set; }

        public int Start { get; set; }

        public int End { get; set; }     

        /// <summary>
        /// Call once per instance: it appends to Indicies without clearing them, so a second call
        /// would add duplicate entries.
        /// </summary>
        public void Create(IList<Point3D> points)
        {
            // A two-point line has one edge, so the run is fixed at 0→1 whatever Start was.
            if (points.Count == 2)
            {
                Start = 0;
                End = 1;
                Indicies.Add(Start);
                Indicies.Add(End);
                return;
            }

            // With at most one vertex after Start there is no third vertex to test, so the run
            // closes on the last vertex.
            if (Start >= points.Count - 2 ) 
            {
                End = points.Count - 1;
                Indicies.Add(Start);
                Indicies.Add(End);
                return;
            }

            // The run's axis is the direction of its first edge; every later vertex is tested
            // against a prediction along this fixed heading, not along the previous edge.
            Vector3D segmentHeading = points[Start + 1] - points[Start];
            segmentHeading.Normalize();

            Indicies.Add(Start);
            Indicies.Add(Start + 1);

            // vp holds the predicted position of the last accepted vertex, not its actual
            // position, so deviation is measured against the straight axis and does not reset at
            // each vertex.
            var vp = points[Start + 1];

            for (int i = Start + 2; i < points.Count; i++)
            {
                var v0 = points[i] - points[i - 1];

                var length = v0.Length;

                // Example with points (0,0,0),(1,0,0),(2,0,0),(3,5,0) and Radius 2: the heading is
                // +X. For i=2 the prediction is (2,0,0), off by 0, so 2 is kept. For i=3 the edge
                // length is √26≈5.10, and the prediction (7.10,0,0) lies ≈6.47 from (3,5,0). The
                // run therefore ends with End = 2, and the next run starts at 2.
                var v1 = vp + segmentHeading * length;

                var d = points[i] - v1;

                // The test is strictly less than Radius, so a vertex exactly Radius away ends the
                // run.
                if (d.Length < Radius)
                {
                    Indicies.Add(i);
                    vp = v1;
                }
                else
                {
                    if (Indicies.Count == 0)
                    {
                        End = Start + 1;
                        Indicies.Add(Start);
                        Indicies.Add(End);
                        break;
                    }

                    // The run ends at the last vertex that fitted, so the vertex that failed
                    // becomes the far end of the next run's first edge.
                    End =  Indicies.Last();
                    break;
                }
            }

            // Reached when no vertex broke the run and End still holds the constructor's
            // line.Count; this turns it into the last valid index.
            if (End == points.Count)
                End -= 1;

            // A constructor End at or before Start, which the ranged overload can pass, is
            // replaced by the last vertex of the line.
            if (End <= Start)
                End = points.Count - 1;
        }
    }

    public static class Line3dAlgorithms
    {
        /// <summary>
        /// Uses bounding cylinders of 10m radius to narrow the search for the closest points, which speeds up the process
        /// </summary>
        public static Vector3D CalculateLineToLineCPA(IList<Point3D> line1, IList<Point3D> line2, out Point3D line1Pt, out Point3D line2Pt)
        {
            // These are the defaults returned on every failure path: a zero vector with both
            // points at the origin, when either line is null, has fewer than two points, or any
            // step throws.
            line1Pt = new Point3D();
            line2Pt = new Point3D();

            Vector3D distance = new Vector3D();

            if (line1 != null && line2 != null)
            {
                try
                {
                    Point3D f = new Point3D();
                    Point3D t = new Point3D();

                    IList<CylinderSegment> cylinders0 = null;
                    IList<CylinderSegment> cylinders1 = null;

                    if (line1.Count < 2) return distance;

                    // The radius 10 is in the same units as the node coordinates; each line must
                    // have at least two points before its cylinders are built, since a single
                    // point has no edge.
                    cylinders0 = BoundingCylinder.Create(line1, 10);

                    if (line2.Count < 2) return distance;

                    cylinders1 = BoundingCylinder.Create(line2, 10);

                    CylinderSegment cs0, cs1;
                    // Coarse stage: picks the single pair of cylinders whose chords are closest.
                    GetAdjacentCylinders(line1, cylinders0, line2, cylinders1, out cs0, out cs1);

                    // Fine stage: compares only the edges inside those two cylinders, so the work
                    // is the product of their vertex counts rather than of the whole lines.
                    var result = GetClosestPoints(line1, cs0, line2, cs1, out f, out t);

                    line1Pt = f;
                    line2Pt = t;

                    return result;
                }
                catch(Exception)
                {

                }
            }
            return distance;
        }

        /// <summary>
        /// This only makes sense to call if one of the linestrings has more than 2 vertices. The basic strategy is to use increasingly finer searches to narrow the search area.
        /// </summary>
        private static Vector3D GetAdjacentCylinders(IList<Point3D> fromLine, IList<Point3D> toLine, 
                                               int fromLineStartIndex, int fromLineEndIndex, 
                                               int toLineStartIndex, int toLineEndIndex, 
                                               double startingSearchRadius, ref CylinderSegment fromCylinder, ref CylinderSegment toCylinder)
        {
            Vector3D distance = new Vector3D();           

            IList<CylinderSegment> cylinders0 = null;
            IList<CylinderSegment> cylinders1 = null;            

            if (fromLine.Count < 2) return distance;

            cylinders0 = BoundingCylinder.Create(fromLine, fromLineStartIndex, fromLineEndIndex, startingSearchRadius);

            if (toLine.Count < 2) return distance;

            cylinders1 = BoundingCylinder.Create(toLine, toLineStartIndex, toLineEndIndex, startingSearchRadius);

            distance = GetAdjacentCylinders(fromLine, cylinders0, toLine, cylinders1, out fromCylinder, out toCylinder);

            if (fromCylinder.Indicies.Count > 10 || toCylinder.Indicies.Count > 10)
            {
               if(startingSearchRadius > 2.0)
                {
                    distance = GetAdjacentCylinders(fromLine, toLine, fromCylinder.Start, fromCylinder.End, toCylinder.Start, toCylinder.End, startingSearchRadius / 2.0, ref fromCylinder, ref toCylinder);
                }
            }

            return distance;
        }

        /// <summary>
        /// Each cylinder is reduced to the straight chord between its Start and End vertices; the
        /// chord pair with the smallest distance wins, and on a tie the first pair found is kept.
        /// </summary>
        private static Vector3D GetAdjacentCylinders( IList<Point3D> fromLine, IList<CylinderSegment> fromBoundingCylinder,  IList<Point3D> toLine, IList<CylinderSegment> toBoundingCylinder, out CylinderSegment fromCylRes, out CylinderSegment toCylRes)
        {
            CylinderSegment fromCylinder = new CylinderSegment();
            CylinderSegment toCylinder = new CylinderSegment();

            Vector3D result = new Vector3D();

            if (fromBoundingCylinder != null && toBoundingCylinder != null)
            {
                var minDist = double.MaxValue;

                foreach (CylinderSegment segment0 in fromBoundingCylinder)
                {
                    Point3D refPt, tgtPt;

                    ElleVo.Geodetics.LineSegment3D l0 = new ElleVo.Geodetics.LineSegment3D(fromLine[segment0.Start], fromLine[segment0.End]);

                    foreach (CylinderSegment segment1 in toBoundingCylinder)
                    {
                        ElleVo.Geodetics.LineSegment3D l1 = new ElleVo.Geodetics.LineSegment3D(toLine[segment1.Start], toLine[segment1.End]);

                        Vector3D d = ElleVo.Geodetics.LineSegment3D.Distance(l0, l1, out refPt, out tgtPt);

                        // Squared lengths keep the same ordering as lengths without taking a
                        // square root.
                        if (d.LengthSquared < minDist)
                        {
                            result = d;
                            minDist = result.LengthSquared;
                            fromCylinder = segment0;
                            toCylinder = segment1;
                        }
                    }
                }
            }

            fromCylRes = fromCylinder;
            toCylRes = toCylinder;

            return result;
        }

        private static Vector3D GetClosestPoints(IList<Point3D> fromLine, CylinderSegment fromCylinder, IList<Point3D> toLine, CylinderSegment toCylinder, out Point3D fromPt, out Point3D toPt)
        {
            Point3D refPt = new Point3D();
            Point3D tgtPt = new Point3D();

            Vector3D result = new Vector3D();

            if (fromCylinder != null && toCylinder != null)
            {
                var minDist = double.MaxValue;
                // Indices are contiguous, so each pair (i-1, i) is a real polyline edge inside the
                // cylinder; index 0 is skipped because it has no predecessor.
                for (int i = 0; i < fromCylinder.Indicies.Count; i++)
                {
                    if (i != 0)
                    {
                        Point3D refPt0, tgtPt0;
                        ElleVo.Geodetics.LineSegment3D l0 = new ElleVo.Geodetics.LineSegment3D(fromLine[fromCylinder.Indicies[i - 1]], fromLine[fromCylinder.Indicies[i]]);

                        for (int j = 0; j < toCylinder.Indicies.Count; j++)
                        {
                            if (j != 0)
                            {
                                ElleVo.Geodetics.LineSegment3D l1 = new ElleVo.Geodetics.LineSegment3D(toLine[toCylinder.Indicies[j - 1]], toLine[toCylinder.Indicies[j]]);

                                Vector3D d = ElleVo.Geodetics.LineSegment3D.Distance(l0, l1, out refPt0, out tgtPt0);

                                if (d.LengthSquared < minDist)
                                {
                                    result = d;
                                    minDist = result.LengthSquared;
                                    refPt = refPt0;
                                    tgtPt = tgtPt0;
                                }
                            }
                        }
                    }
                }
            }

            fromPt = refPt;
            toPt = tgtPt;

            return result;
        }
        /// <summary>
        /// This method performs a decimating brute force search through both linestrings, calculating the CPA between linesegments for every pair of linesegments.
        /// </summary>
        public static Vector3D LineToLineBruteForce(IList<Point3D> fromLine, IList<Point3D> toLine, out Point3D fromPt, out Point3D toPt   )
        {
            Vector3D result = new Vector3D();

            Point3D refPt = new Point3D();
            Point3D tgtPt = new Point3D();


            double dist = Double.MaxValue;

            // Every edge of fromLine is tested against every edge of toLine, (n-1)(m-1) distance
            // calls in all. A line with fewer than two points has no edge, so the zero vector and
            // origin points are returned.
            for (int i = 0; i < fromLine.Count; i++)
            {
                if (i != 0)
                {
                    ElleVo.Geodetics.LineSegment3D l0 = new ElleVo.Geodetics.LineSegment3D(fromLine[i - 1], fromLine[i]);

                    for (int j = 0; j < toLine.Count; j++)
                    {
                        if (j != 0)
                        {
                            ElleVo.Geodetics.LineSegment3D l1 = new ElleVo.Geodetics.LineSegment3D(toLine[j - 1], toLine[j]);

                            Point3D refPt0, tgtPt0;
                            Vector3D d = ElleVo.Geodetics.LineSegment3D.Distance(l0, l1, out refPt0, out tgtPt0);

                            // Strict less-than keeps the first pair found when two pairs are
                            // equally close.
                            if (d.LengthSquared < dist)
                            {
                                dist = d.LengthSquared;
                                result = d;
                                refPt = refPt0;
                                tgtPt = tgtPt0;
                            }
                        }
                    }
                }
            }

            fromPt = refPt;
            toPt = tgtPt;

            return result;
        }
    }
}
