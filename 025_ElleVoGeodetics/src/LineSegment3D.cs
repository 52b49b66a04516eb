using ElleVo.Geodetics.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace ElleVo.Geodetics
{
    /// <summary>
    /// Straight 3D segment between two points; the difference vectors are fixed at construction and
    /// the lengths are computed once on first use.
    /// </summary>
    public class LineSegment3D
    {
        #region Private Fields

        private Point3D startOfLine;
        private Point3D endOfLine;
        private Vector3D vec3DToEnd;
        private Vector vecToEnd;
        /// <summary>
        /// Null until first read, then cached; the endpoints never change, so the cache stays
        /// valid.
        /// </summary>
        private double? length;
        private double? horizLength;

        #endregion Private Fields

        #region Public Constructors

        public LineSegment3D(Point3D startOfLine, Point3D endOfLine)
        {
            this.startOfLine = startOfLine;
            this.endOfLine = endOfLine;
            vec3DToEnd = endOfLine - startOfLine;
            vecToEnd = new Vector(endOfLine.X - startOfLine.X, endOfLine.Y - startOfLine.Y);
        }

        #endregion Public Constructors

        #region Public Properties

        public Point3D StartOfLine => startOfLine;

        public Point3D EndOfLine => endOfLine;

        public Vector3D Vector3D => vec3DToEnd;

        public double Length
        {
            get
            {
                if (!length.HasValue)
                    length = vec3DToEnd.Length;
                return length.Value;
            }
        }

        public double HorizontalLength
        {
            get
            {
                if (!horizLength.HasValue)
                    horizLength = vec3DToEnd.HorizontalLength();
                return horizLength.Value;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Returns the foot of the perpendicular only when it falls between the endpoints; a point
        /// beyond either end gives null.
        /// </summary>
        public Point3D? ToLinePoint(Point3D testPoint3D)
        {
            // normalized vector line
            Vector3D lineUnitVec = vec3DToEnd;
            // A zero-length segment normalizes to NaN, so every comparison below fails and the
            // result is null.
            lineUnitVec.Normalize();
            // vector between testPoint and start of line
            var testPointVector = new Point3D(testPoint3D.X, testPoint3D.Y, testPoint3D.Z) - StartOfLine;
            // projected distance to the line
            double projectedDistance = Vector3D.DotProduct(testPointVector, lineUnitVec);
            // check to see if the projected distance along the line fits on the line
            if ((projectedDistance >= 0) && (projectedDistance <= Length))
                return StartOfLine + projectedDistance * lineUnitVec;
            return null;
        }

        /// <summary>
        /// Offset holds, in order, the signed horizontal distance from the line, the horizontal
        /// chainage along the segment, and the height of the foot above the test point.
        /// </summary>
        public Point3D? ToLinePoint(Point3D testPoint3D, out Vector3D? offset)
        {
            Point3D? lped = ToLinePoint(testPoint3D);
            if (lped.HasValue)
            {
                // Always non-negative here, because the projection already lies between the start
                // and end.
                double right = (lped.Value - StartOfLine).HorizontalLength();
                // Signed plan distance to the infinite line through the endpoints: positive when
                // the point lies left of the start-to-end direction. With a start of (0,0), an end
                // of (10,0) and a test point of (5,3), this gives 30/10 = 3.
                double left = (((StartOfLine.Y - EndOfLine.Y) * testPoint3D.X) + ((EndOfLine.X - StartOfLine.X) * testPoint3D.Y) + ((StartOfLine.X * EndOfLine.Y) - (EndOfLine.X * StartOfLine.Y))) / Math.Sqrt(((EndOfLine.X - StartOfLine.X) * (EndOfLine.X - StartOfLine.X)) + ((EndOfLine.Y - StartOfLine.Y) * (EndOfLine.Y - StartOfLine.Y)));
                double up = (lped.Value.Z - testPoint3D.Z);
                offset = new Vector3D(left, right, up);
            }
            else
            {
                offset = null;
            }

            return lped;
        }

        /// <summary>
        /// The result's X is the signed perpendicular offset (same sign rule as the 3D overload),
        /// and its Y is the signed distance along the line, which is negative before the start and
        /// is not clamped to the segment.
        /// </summary>
        public Vector? ToLinePoint(Point testPoint)
        {
            try
            {
                //create the vector from start of line to testPoint
                Vector testPointVector = new Vector(testPoint.X - startOfLine.X, testPoint.Y - startOfLine.Y);
                // create a vector from the start point to the end point of the line
                Vector vecLine2D = vecToEnd;
                // create the unit vector from vecLine2D
                vecLine2D.Normalize();
                // calculate the signed projected length from start of line to testPoint.  A negative number
                // indicates the testPoint lies on the opposite side of the line
                double l = Vector.Multiply(testPointVector, vecLine2D);
                // create the perpendicular offset and projected length
                return new Vector(((startOfLine.Y - endOfLine.Y) * testPoint.X + (endOfLine.X - startOfLine.X) * testPoint.Y +
                    (startOfLine.X * endOfLine.Y - endOfLine.X * startOfLine.Y)) /
                    Math.Sqrt((endOfLine.X - startOfLine.X) * (endOfLine.X - startOfLine.X) +
                    (endOfLine.Y - startOfLine.Y) * (endOfLine.Y - startOfLine.Y)), l);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Closest approach between two bounded segments; the parameters s and t are clamped to
        /// [0,1], and the returned vector runs from the point on s2 to the point on s1.
        /// </summary>
        public static Vector3D Distance(LineSegment3D s1, LineSegment3D s2, out Point3D closestPointOnS1, out Point3D closestPointOnS2)
        {
            Vector3D u = s1.endOfLine - s1.startOfLine;
            Vector3D v = s2.endOfLine - s2.startOfLine;
            Vector3D w = s1.startOfLine - s2.startOfLine;
            double a = Vector3D.DotProduct(u, u);         // always >= 0
            double b = Vector3D.DotProduct(u, v);
            double c = Vector3D.DotProduct(v, v);         // always >= 0
            double d = Vector3D.DotProduct(u, w);
            double e = Vector3D.DotProduct(v, w);
            // D is zero when the directions are parallel or a segment has zero length; below
            // epsilon, the start of s1 is used and the matching t is solved for it.
            double D = a * c - b * b;        // always >= 0
            double sc, sN;
            double sD = D;       // sc = sN / sD, default sD = D >= 0
            double tc, tN;
            double tD = D;       // tc = tN / tD, default tD = D >= 0
            var epsilon = 0.00000001;
            // compute the line parameters of the two closest points
            if (D < epsilon) //* small value
            {
                // the lines are almost parallel
                sN = 0.0;         // force using point P0 on segment S1
                sD = 1.0;         // to prevent possible division by 0.0 later
                tN = e;
                // If s2 has zero length, c and tD are both 0 and tN is clamped before any
                // division. If tN is below epsilon, tc becomes 0, so there is no divide by zero.
                tD = c;
            }
            else
            {                 // get the closest points on the infinite lines
                sN = (b * e - c * d);
                tN = (a * e - b * d);
                if (sN < 0.0)
                {        // sc < 0 => the s=0 edge is visible
                    sN = 0.0;
                    tN = e;
                    tD = c;
                }
                else if (sN > sD)
                {  // sc > 1  => the s=1 edge is visible
                    sN = sD;
                    tN = e + b;
                    tD = c;
                }
            }

            // Clamping t to an end of s2 means s must be solved again against that fixed point,
            // and then clamped to [0,1] as well.
            if (tN < 0.0)
            {
                // tc < 0 => the t=0 edge is visible
                tN = 0.0;
                // recompute sc for this edge
                if (-d < 0.0)
                    sN = 0.0;
                else if (-d > a)
                    sN = sD;
                else
                {
                    sN = (-d);
                    sD = a;
                }
            }
            else if (tN > tD)
            {  // tc > 1  => the t=1 edge is visible
                tN = tD;
                // recompute sc for this edge
                if ((-d + b) < 0.0)
                    sN = 0;
                else if ((-d + b) > a)
                    sN = sD;
                else
                {
                    sN = (-d + b);
                    sD = a;
                }
            }
            // finally do the division to get sc and tc
            sc = (Math.Abs(sN) < epsilon ? 0.0 : sN / sD);
            // Numerators below epsilon count as exactly zero, which avoids dividing a tiny value
            // by a near-zero denominator.
            tc = (Math.Abs(tN) < epsilon ? 0.0 : tN / tD);

            // get the difference of the two closest points
            Vector3D dP1 = (sc * u);
            closestPointOnS1 = s1.startOfLine + dP1;
            Vector3D dP2 = (tc * v);
            closestPointOnS2 = s2.startOfLine + dP2;
            return w + dP1 - dP2;  // = S1(sc) - S2(tc)
        }

        /// <summary >
        /// An offset to the original line. A positive distance offsets to the right of the normal and a negative
        /// distance offsets to the left
        /// </summary >
        /// <param name="distance" > The distance to offset</param >
        /// <returns > An offset LineSegment3D</returns >
        private LineSegment3D Offset(double distance)
        {
            // Atan2 takes (X, Y), so the angle is measured from +Y clockwise, like a bearing.
            // Adding 90 degrees turns it to the right, so a positive distance moves the line right
            // of its direction. For a segment heading along +Y, distance 2 shifts X by +2.
            double angle = (Math.Atan2(this.vec3DToEnd.X, this.vec3DToEnd.Y) * 180 / Math.PI) + 90;

            double sin = Math.Sin(angle * Math.PI / 180);
            double cos = Math.Cos(angle * Math.PI / 180);

            double adjX = distance * sin;
            double adjY = distance * cos;

            // Only X and Y move; each endpoint keeps its own Z.
            Point3D start = new Point3D(this.StartOfLine.X + adjX, this.StartOfLine.Y + adjY, this.StartOfLine.Z);
            Point3D end = new Point3D(this.EndOfLine.X + adjX, this.EndOfLine.Y + adjY, this.EndOfLine.Z);
            return new LineSegment3D(start, end);
        }

        /// <summary>
        /// Point on this line, unbounded, that is nearest to the other line; it is not limited to
        /// either segment. When the lines are near parallel, the foot on this line of the other
        /// line's start is returned.
        /// </summary>
        private Point3D Intersect(LineSegment3D lineSegment)
        {
            Vector3D u = this.Vector3D;
            Vector3D v = lineSegment.Vector3D;
            Vector3D w = this.StartOfLine - lineSegment.StartOfLine;

            double a = Vector3D.DotProduct(u, u);         // always >= 0
            double b = Vector3D.DotProduct(u, v);
            double c = Vector3D.DotProduct(v, v);         // always >= 0
            double d = Vector3D.DotProduct(u, w);
            double e = Vector3D.DotProduct(v, w);
            double D = a * c - b * b;        // always >= 0
            double sc, sN, sD = D;

            // compute the line parameters of the two closest points
            if (D < 1e-7)            // the lines are almost parallel
            {
                sN = -d;          // project the start of the other line onto this line
                sD = a > 0 ? a : 1.0;         // to prevent possible division by 0.0 later
            }
            else
            {                    // get the closest points on the infinite lines
                sN = (b * e - c * d);
            }

            // finally do the division to get sc
            sc = sN / sD;

            return this.StartOfLine + sc * u;
        }

        /// <summary>
        /// Offsets a polyline sideways, joining neighbouring offset segments where their lines
        /// meet, so the count of points in the result equals the count in the input.
        /// </summary>
        public static Point3DCollection Offset(Point3DCollection points, double distance)
        {
            if (points.Count < 2)
                throw new ArgumentException("Collection must have at least two members", "points");

            Point3DCollection c = new Point3DCollection(points.Count);
            LineSegment3D current = new LineSegment3D(points[0], points[1]).Offset(distance);
            c.Add(current.StartOfLine);

            for (int i = 2; i < points.Count; i++)
            {
                LineSegment3D next = new LineSegment3D(points[i - 1], points[i]).Offset(distance);
                var curNorm = current.Vector3D;
                curNorm.Normalize();
                var nextNorm = next.Vector3D;
                nextNorm.Normalize();
                var angleDP = Vector3D.DotProduct(curNorm, nextNorm);
                // On a near-reversal (the direction turns almost 180 degrees), the next segment is
                // offset to the other side, so it lies on the same side in the plane as the one
                // before.
                if (1 - Math.Abs(angleDP) < 0.001 && angleDP < 0)
                {
                    next = new LineSegment3D(points[i - 1], points[i]).Offset(-distance);
                }

                Point3D intersect = current.Intersect(next);
                c.Add(intersect);
                // The next segment starts at the joint, so the following join is measured from the
                // mitred corner.
                current = new LineSegment3D(intersect, next.EndOfLine);
            }
            c.Add(current.EndOfLine);
            return c;
        }

        /// <summary>
        /// Same algorithm as the Point3DCollection overload, for any IList; keep the two in step.
        /// </summary>
        public static List<Point3D> Offset(IList<Point3D> points, double distance)
        {
            if (points.Count < 2)
                throw new ArgumentException("Collection must have at least two members", "points");

            List<Point3D> retVal = new List<Point3D>(points.Count);
            LineSegment3D current = new LineSegment3D(points[0], points[1]).Offset(distance);
            retVal.Add(current.StartOfLine);

            for (int i = 2; i < points.Count; i++)
            {
                LineSegment3D next = new LineSegment3D(points[i - 1], points[i]).Offset(distance);
                var curNorm = current.Vector3D;
                curNorm.Normalize();
                var nextNorm = next.Vector3D;
                nextNorm.Normalize();
                var angleDP = Vector3D.DotProduct(curNorm, nextNorm);
                if (1 - Math.Abs(angleDP) < 0.001 && angleDP < 0)
                {
                    next = new LineSegment3D(points[i - 1], points[i]).Offset(-distance);
                }

                Point3D intersect = current.Intersect(next);
                retVal.Add(intersect);
                current = new LineSegment3D(intersect, next.EndOfLine);
            }
            retVal.Add(current.EndOfLine);
            return retVal;
        }

        #endregion Public Methods
    }
}
