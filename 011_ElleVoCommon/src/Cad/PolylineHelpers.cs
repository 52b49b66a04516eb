using System;
using System.Windows;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;

namespace ElleVo.Common.Cad
{
    /// <summary>
    /// A polyline vertex. A non-zero Bulge means the segment from this node to the next one is an
    /// arc.
    /// </summary>
    public struct PolylineNode
    {
        #region Operators

        /// <summary>
        ///     Performs an implicit conversion from <see cref="Point" /> to <see cref="PolylineNode" />.
        /// </summary>
        /// <param name="pt">The pt.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator PolylineNode(Point pt)
        {
            return new PolylineNode { X = pt.X, Y = pt.Y, Bulge = 0 };
        }

        public static implicit operator PolylineNode(PolylineNodeR node)
        {
            return new PolylineNode { X = node.X, Y = node.Y, Bulge = node.Bulge };
        }

        /// <summary>
        ///     Performs an explicit conversion from <see cref="PolylineNode" /> to <see cref="Point" />.
        /// </summary>
        /// <param name="n">The n.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator Point(PolylineNode n)
        {
            return new Point(n.X, n.Y);
        }

        #endregion

        #region Constructors

        public PolylineNode(double x, double y)
        {
            X = x;
            Y = y;
            Bulge = 0d;
        }

        public PolylineNode(double x, double y, double bulge)
        {
            X = x;
            Y = y;
            Bulge = bulge;
        }

        #endregion

        #region Public Properties

        public double X { get; set; }

        public double Y { get; set; }

        public double Bulge { get; set; }

        /// <summary>
        /// A bulge above 1 in magnitude means the arc sweeps more than a half circle.
        /// </summary>
        public bool IsLargeArc => Math.Abs(Bulge) > 1;

        public bool HasBulge => !Bulge.Equals(0);

        #endregion

        #region Public Methods

        public double DistanceTo(PolylineNode other)
        {
            var dx = other.X - X;
            var dy = other.Y - Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Arc geometry from this node to next. With half-chord d and sagitta s = d * Bulge, radius
        /// = (d² + s²) / 2s. For example, a chord of 2 with bulge 1 gives d = 1, s = 1, radius = 1:
        /// a half circle.
        /// </summary>
        public void GetProperties(PolylineNode next, out double radius, out Point centerOfCurve,
            out Point midPointOfCurve)
        {
            var v = (Point)next - (Point)this;
            var chordSize = v.Length;
            // A zero-length chord stays a zero vector after normalising, and a zero bulge divides
            // by zero in the radius.
            v.Normalize();
            var d = chordSize / 2.0;
            var s = d * Bulge;
            radius = (d * d + s * s) / (2 * s);
            var c = (Point)this + v * d;
            var n = new Vector(-v.Y, v.X);
            // The arc midpoint lies s along the left normal the other way from the centre, and the
            // radius keeps the bulge sign, so the centre is on the correct side.
            midPointOfCurve = c - s * n;

            centerOfCurve = midPointOfCurve + radius * n;
        }

        #endregion

        public override bool Equals(object obj)
        {
            if (!(obj is PolylineNode))
            {
                return false;
            }

            var other = (PolylineNode)obj;
            // IsLargeArc follows from Bulge, so this term never changes the result.
            return other.X == X && other.Y == Y && other.Bulge == Bulge && other.IsLargeArc == IsLargeArc;
        }

        public override int GetHashCode()
        {
            return HashHelper.GetHashCode(X, Y, Bulge);
        }

        public override string ToString()
        {
            return $"{X}, {Y}, {Bulge}, {IsLargeArc}";
        }
    }

    public static class PolylineHelpers
    {
        #region Static Methods

        /// <summary>
        /// Signed radius = chord * (1 + b²) / 4b. For example, a chord of 2 with bulge 1 gives 2 *
        /// 2 / 4 = 1. It is negative for a negative bulge.
        /// </summary>
        public static double RadiusFromBulge(PolylineNode bulgeNode, PolylineNode nextNode)
        {
            if (bulgeNode.Bulge.Equals(0d))
            {
                throw new ArgumentException("bulge node is not a curve");
            }

            return Math.Sqrt((bulgeNode.X - nextNode.X) * (bulgeNode.X - nextNode.X) +
                             (bulgeNode.Y - nextNode.Y) * (bulgeNode.Y - nextNode.Y)) *
                   (1 + bulgeNode.Bulge * bulgeNode.Bulge) / (4 * bulgeNode.Bulge);
        }

        public static double BulgeFromRadius(PolylineNodeR bulgeNode, PolylineNodeR nextNode)
        {
            if (!bulgeNode.HasRadius)
            {
                throw new ArgumentException("bulge node is not a curve");
            }

            var c = Math.Sqrt((bulgeNode.X - nextNode.X) * (bulgeNode.X - nextNode.X) +
                              (bulgeNode.Y - nextNode.Y) * (bulgeNode.Y - nextNode.Y));
            // Asin gives NaN when the chord is longer than twice the radius, and it can only give
            // bulges up to magnitude 1, so large arcs cannot be produced.
            return Math.Tan(0.5 * Math.Asin(c / (2.0 * bulgeNode.Radius)));
        }

        public static Point CenterFromBulge(PolylineNode bulgeNode, PolylineNode nextNode)
        {
            if (bulgeNode.Bulge.Equals(0))
            {
                throw new ArgumentException("buldgeNode is not a curve");
            }

            var bulge = bulgeNode.Bulge;
            Point bulgeP = (Point)bulgeNode;
            Point endP = (Point)nextNode;
            var chord = endP - bulgeP;
            var length = chord.Length;
            var h = length / 2;
            if (length.Equals(0))
            {
                throw new ArgumentException("start and end points must not be equal");
            }

            chord.Normalize();
            var norm = new Vector(-chord.Y, chord.X);

            var midP = bulgeP + h * chord;
            // The centre offset uses the sagitta h * |bulge|; it turns negative for large arcs,
            // which puts the centre on the other side of the chord.
            var distC = h * (1 - bulge * bulge) / (2d * Math.Abs(bulge));
            if (bulge < 0)
            {
                return midP - distC * norm;
            }

            return midP + distC * norm;
        }

        #endregion
    }

    /// <summary>
    /// A signed twice-area test for three points: positive when pa, pb, pc turn counter-clockwise,
    /// negative when clockwise, and zero when they are collinear.
    /// </summary>
    public static class OrientationCalculation
    {
        #region Orientation
        /// <summary>
        /// Determines the orientation.
        /// </summary>
        /// <param name="pa">The pa.</param>
        /// <param name="pb">The pb.</param>
        /// <param name="pc">The pc.</param>
        /// <returns>System.Double.</returns>
        public static double Orientation(Point pa, Point pb, Point pc)
        {
            var dxac = pa.X - pc.X;
            var dxbc = pb.X - pc.X;
            var dyac = pa.Y - pc.Y;
            var dybc = pb.Y - pc.Y;

            return dxac * dybc - dyac * dxbc;
        }

        /// <summary>
        /// Determines the orientation.
        /// </summary>
        /// <param name="pa">The pa.</param>
        /// <param name="pb">The pb.</param>
        /// <param name="pc">The pc.</param>
        /// <returns>System.Double.</returns>
        public static double Orientation(Vector pa, Vector pb, Vector pc)
        {
            var dxac = pa.X - pc.X;
            var dxbc = pb.X - pc.X;
            var dyac = pa.Y - pc.Y;
            var dybc = pb.Y - pc.Y;

            return dxac * dybc - dyac * dxbc;
        }
        #endregion
    }


    /// <summary>
    ///     PolylineNode with Radius.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{X},{Y} | R:{Radius}")]
    public struct PolylineNodeR
    {
        #region Operators

        /// <summary>
        ///     Performs an implicit conversion from <see cref="System.Windows.Point" /> to
        ///     <see cref="PolylineNodeR" />.
        /// </summary>
        /// <param name="pt">The pt.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator PolylineNodeR(Point pt)
        {
            return new PolylineNodeR { X = pt.X, Y = pt.Y, Bulge = 0d, Radius = 0d };
        }

        /// <summary>
        ///     Performs an explicit conversion from <see cref="PolylineNodeR" /> to <see cref="Point" />.
        /// </summary>
        /// <param name="n">The n.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator Point(PolylineNodeR n)
        {
            return new Point(n.X, n.Y);
        }

        #endregion


        public override string ToString()
        {
            return $"{X},{Y} | R:{Radius}";
        }

        /// <summary>
        /// Gets the is valid.
        /// </summary>
        /// <value>The is valid.</value>
        public bool IsValid => X.IsValid() && Y.IsValid();

        #region Public Properties

        /// <summary>
        ///     Gets or sets the x.
        /// </summary>
        /// <value>The x.</value>
        public double X { get; set; }

        /// <summary>
        ///     Gets or sets the y.
        /// </summary>
        /// <value>The y.</value>
        public double Y { get; set; }

        /// <summary>
        ///     Gets or sets the radius.
        /// </summary>
        /// <value>The radius.</value>
        public double Radius { get; set; }

        /// <summary>
        ///     Gets a value indicating whether this instance is large arc.
        /// </summary>
        /// <value><c>true</c> if this instance is large arc; otherwise, <c>false</c>.</value>
        public bool IsLargeArc => Math.Abs(Bulge) > 1;

        /// <summary>
        ///     Gets the bulge.
        /// </summary>
        /// <value>The bulge.</value>
        public double Bulge { get; set; }

        /// <summary>
        ///     Gets a value indicating whether [is counter clockwise].
        /// </summary>
        /// <value><c>true</c> if [is counter clockwise]; otherwise, <c>false</c>.</value>
        public bool IsCounterClockwise => Radius > 0d;

        /// <summary>
        ///     Gets a value indicating whether this instance has radius.
        /// </summary>
        /// <value><c>true</c> if this instance has radius; otherwise, <c>false</c>.</value>
        public bool HasRadius => !Radius.Equals(0d);

        #endregion

        #region Public Methods

        public double DistanceTo(PolylineNode other)
        {
            var dx = other.X - X;
            var dy = other.Y - Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public double DistanceTo(PolylineNodeR other)
        {
            var dx = other.X - X;
            var dy = other.Y - Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public Angle BearingTo(PolylineNodeR other)
        {
            var dx = other.X - X;
            var dy = other.Y - Y;
            // The dx argument comes first in Atan2, so the result is a bearing measured clockwise
            // from +Y (north), normalised to be positive.
            return Angle.FromRadians(Math.Atan2(dx, dy)).NormalizePositive();
        }

        public Point CenterOf(PolylineNodeR nextNode, bool isYAxisInverted = false)
        {
            if (!HasRadius)
            {
                throw new ArgumentException("Must be a curve");
            }
            var chord = (Point)nextNode - (Point)this;
            var length = chord.Length;
            // The offset j from the chord midpoint to the centre is sqrt(R² - (c/2)²). For
            // example, R = 5 and a chord of 8 give j = 3. A chord longer than 2|R| gives NaN.
            var h = Math.Pow(Radius, 2);
            var r = Math.Pow(length / 2, 2);
            var j = Math.Sqrt(h - r);
            // An inverted Y axis flips the winding, so the rotation sense is swapped when it is
            // set.
            var isCCW = (IsCounterClockwise && !isYAxisInverted) || (!IsCounterClockwise && isYAxisInverted);

            chord.Normalize();
            var midP = (Point)this + chord * length / 2;
            if (isCCW)
            {
                // CCW LargeArc = 0 v:270 
                // CCW LargeArc = 1 v:90
                if (IsLargeArc)
                {
                    var v = new Vector(chord.Y, -chord.X);
                    return midP + v * j;
                }
                else
                {
                    var v = new Vector(-chord.Y, chord.X);
                    return midP + v * j;
                }
            }
            else
            {
                // CW LargeArc = 0 v:90
                // CW LargeArc = 1 v:270
                if (IsLargeArc)
                {
                    var v = new Vector(-chord.Y, chord.X);
                    return midP + v * j;
                }
                else
                {
                    var v = new Vector(chord.Y, -chord.X);
                    return midP + v * j;
                }
            }
        }

        /// <summary>
        ///     Gets the back tangent direction.
        /// </summary>
        /// <param name="nextNode">The next node.</param>
        /// <returns>Vector.</returns>
        public Vector BackTangentDirection(PolylineNodeR nextNode)
        {
            var inc = 4.0 * Math.Atan(Bulge);
            var chord = (Point)nextNode - (Point)this;
            chord.Normalize();
            var testVector = chord.Rotate(-inc / 2.0);
            return testVector;
        }

        /// <summary>
        ///     Finds the point on the arc midway between this node and the next node.
        /// </summary>
        /// <param name="nextNode">The next node.</param>
        /// <param name="isYAxisInverted"></param>
        /// <returns>Point.</returns>
        // Find point along the arc which is between the points
        public Point MidpointOf(PolylineNodeR nextNode, bool isYAxisInverted)
        {
            if (!HasRadius)
            {
                throw new ArgumentException("Must be a curve");
            }
            // find distance between nodes
            var d = Math.Sqrt(Math.Pow(nextNode.X - X, 2) + Math.Pow(nextNode.Y - Y, 2));
            // midpoint between nodes
            var xm = (X + nextNode.X) / 2;
            var ym = (Y + nextNode.Y) / 2;

            var c1 = Math.Pow(Radius, 2);
            var c2 = Math.Pow(d / 2, 2);
            var s1 = Math.Sqrt(c1 - c2);
            // width of bulged chord of arc
            var h = IsLargeArc ? Math.Abs(Radius) + s1 : Math.Abs(Radius) - s1;
            // find vector width of arc from midpoint
            var xr = (h * (Y - nextNode.Y)) / d;
            var yr = (h * (nextNode.X - X)) / d;

            bool isCCW = IsCounterClockwise && !isYAxisInverted || !IsCounterClockwise && isYAxisInverted;

            if (isCCW)
            {
                var x = xm - xr;
                var y = ym - yr;
                return new Point(x, y);
            }
            else
            {
                var x = xm + xr;
                var y = ym + yr;
                return new Point(x, y);
            }
        }

        /// <summary>
        ///     Converts a point into the curves coordinate system, where the y-axis points toward the center of the radius.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <param name="nextNode">The next node.</param>
        /// <param name="isYAxisInverted"></param>
        /// <returns>System.Double.</returns>
        public double DistanceFromCurve(PolylineNodeR nextNode, Point p, bool isYAxisInverted = false)
        {
            var center = CenterOf(nextNode, isYAxisInverted);

            // The endpoints are put in counter-clockwise order so that the sweep from v0 to v1 is
            // the arc's angular span. Outside the span, NaN is returned.
            var isCCW = IsCounterClockwise && !isYAxisInverted || !IsCounterClockwise && isYAxisInverted;
            var v0 = isCCW ? (Point)this - center : (Point)nextNode - center;
            var v1 = isCCW ? (Point)nextNode - center : (Point)this - center;
            var v2 = p - center;

            if (IsInSweep(v0, v2, v1))
            {
                // Positive when p lies inside the circle and negative when it lies outside.
                return Math.Abs(Radius) - v2.Length;
            }

            return double.NaN;
        }

        /// <summary>
        ///     Gets the curve bounds.
        /// </summary>
        /// <param name="nextNode">The next node.</param>
        /// <param name="isYAxisInverted"></param>
        /// <returns>Rect.</returns>
        /// <exception cref="System.ArgumentException">Must be a curve</exception>
        public Rect GetCurveBounds(PolylineNodeR nextNode, bool isYAxisInverted = false)
        {
            if (!HasRadius)
            {
                throw new ArgumentException("Must be a curve");
            }

            var center = CenterOf(nextNode, isYAxisInverted);

            // Starts from the chord's box, then adds each axis extreme of the circle that the arc
            // sweeps through.
            var maxBounds = new Rect((Point)this, (Point)nextNode);

            var northUnitVector = new Vector(0, 1);
            var eastUnitVector = new Vector(1, 0);
            var southUnitVector = new Vector(0, -1);
            var westUnitVector = new Vector(-1, 0);

            var isCCW = IsCounterClockwise && !isYAxisInverted || !IsCounterClockwise && isYAxisInverted;
            var v0 = isCCW ? (Point)this - center : (Point)nextNode - center;
            var v1 = isCCW ? (Point)nextNode - center : (Point)this - center;

            // Each test checks whether the axis direction lies within the angular sweep from v0
            // to v1.
            if (IsInSweep(v0, northUnitVector, v1))
            {
                maxBounds.Union(center + northUnitVector * Math.Abs(Radius));
            }

            if (IsInSweep(v0, eastUnitVector, v1))
            {
                maxBounds.Union(center + eastUnitVector * Math.Abs(Radius));
            }

            if (IsInSweep(v0, southUnitVector, v1))
            {
                maxBounds.Union(center + southUnitVector * Math.Abs(Radius));
            }

            if (IsInSweep(v0, westUnitVector, v1))
            {
                maxBounds.Union(center + westUnitVector * Math.Abs(Radius));
            }

            return maxBounds;
        }

        private static bool IsInSweep(Vector v0, Vector v, Vector v1)
        {
            var afterStart = Vector.CrossProduct(v0, v) > 0;
            var beforeEnd = Vector.CrossProduct(v, v1) > 0;
            return Vector.CrossProduct(v0, v1) >= 0 ? afterStart && beforeEnd : afterStart || beforeEnd;
        }

        /// <summary>
        ///     Normalizes the specified angle.
        /// </summary>
        /// <param name="angle">The angle.</param>
        private static void Normalize(ref double angle)
        {
            // Brings the angle into [-π, π].
            while (angle < -Math.PI)
            {
                angle += 2 * Math.PI;
            }

            while (angle > Math.PI)
            {
                angle -= 2 * Math.PI;
            }
        }

        /// <summary>
        ///     Determines whether [is within range] [the specified test angle].
        /// </summary>
        /// <param name="testAngle">The test angle.</param>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns><c>true</c> if [is within range] [the specified test angle]; otherwise, <c>false</c>.</returns>
        private static bool IsWithinRange(double testAngle, double a, double b)
        {
            a -= testAngle;
            b -= testAngle;
            Normalize(ref a);
            Normalize(ref b);
            // The angle lies within the range only if a and b fall on opposite sides of it and the
            // gap between them is under π.
            if (a * b >= 0)
            {
                return false;
            }

            return Math.Abs(a - b) < Math.PI;
        }

        /// <summary>
        ///     Reverses the order of the nodes, moving each bulge and radius to the preceding node with the opposite sign.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <returns>System.Collections.Generic.IList&lt;PolylineNodeR&gt;.</returns>
        public static System.Collections.Generic.IList<PolylineNodeR> ReverseDirection(
            System.Collections.Generic.IList<PolylineNodeR> items)
        {
            if (items == null)
            {
                return null;
            }

            var reversedItems = new System.Collections.Generic.List<PolylineNodeR>(items.Count);
            // Walking backwards, each node takes the negated bulge and radius of the node before
            // it, because the arc from i-1 to i now runs from i to i-1. The new last node gets 0.
            for (var i = items.Count - 1; i >= 0; i--)
            {
                reversedItems.Add(new PolylineNodeR
                {
                    X = items[i].X,
                    Y = items[i].Y,
                    Bulge = i > 0 ? -items[i - 1].Bulge : 0,
                    Radius = i > 0 ? -items[i - 1].Radius : 0
                });
            }

            return reversedItems;
        }

        public bool HorizontalPositionMatches(PolylineNodeR other)
        {
            return X.Equals(other.X) && Y.Equals(other.Y);
        }

        public PolylineNodeR FlipYAxis()
        {
            // Only Y is negated; the bulge and radius signs are kept, so the arc direction is not
            // mirrored.
            return new PolylineNodeR { X = X, Y = -Y, Bulge = Bulge, Radius = Radius };
        }

        #endregion

        /// <summary>
        /// A shared mutable static field; writes to it through assignment change it for every
        /// caller.
        /// </summary>
        public static PolylineNodeR Invalid = new PolylineNodeR
        {
            X = double.NaN,
            Y = double.NaN,
            Radius = double.NaN
        };
    }

    public class PolylineNodeRLabel
    {
        #region Operators

        /// <summary>
        ///     Performs an implicit conversion from <see cref="System.Windows.Point" /> to
        ///     <see cref="PolylineNodeRLabel" />.
        /// </summary>
        /// <param name="pt">The pt.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator PolylineNodeRLabel(Point pt)
        {
            return new PolylineNodeRLabel { X = pt.X, Y = pt.Y, Bulge = 0d, Radius = 0d };
        }

        /// <summary>
        ///     Performs an explicit conversion from <see cref="PolylineNodeRLabel" /> to <see cref="Point" />.
        /// </summary>
        /// <param name="n">The n.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator Point(PolylineNodeRLabel n)
        {
            return new Point(n.X, n.Y);
        }

        public static explicit operator PolylineNodeR(PolylineNodeRLabel n)
        {
            return new PolylineNodeR { X = n.X, Y = n.Y, Bulge = n.Bulge, Radius = n.Radius };
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the x.
        /// </summary>
        /// <value>The x.</value>
        public double X { get; set; }

        /// <summary>
        ///     Gets or sets the y.
        /// </summary>
        /// <value>The y.</value>
        public double Y { get; set; }

        /// <summary>
        ///     Gets or sets the radius.
        /// </summary>
        /// <value>The radius.</value>
        public double Radius { get; set; }

        /// <summary>
        ///     Gets a value indicating whether this instance is large arc.
        /// </summary>
        /// <value><c>true</c> if this instance is large arc; otherwise, <c>false</c>.</value>
        public bool IsLargeArc => Math.Abs(Bulge) > 1;

        /// <summary>
        ///     Gets the bulge.
        /// </summary>
        /// <value>The bulge.</value>
        public double Bulge { get; set; }

        /// <summary>
        ///     Gets or sets the label.
        /// </summary>
        /// <value>The label.</value>
        public string Label { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Multiplies the specified scale x.
        /// </summary>
        /// <param name="scaleX">The scale x.</param>
        /// <param name="scaleY">The scale y.</param>
        public void Multiply(double scaleX, double scaleY)
        {
            // Only the position is scaled; the radius and bulge are left unchanged.
            X *= scaleX;
            Y *= scaleY;
        }

        #endregion
    }
}
