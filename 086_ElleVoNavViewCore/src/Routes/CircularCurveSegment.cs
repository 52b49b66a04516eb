/*
 * Adapts a CircularCurve to ISegment for route tracking. It projects positions onto the arc, or
 * onto the nearer tangent end when they fall outside the arc's angular range, and converts between
 * along-arc distance and station. It also builds offset curves, radial lines, offset points and
 * layback targets. Geometry uses the curve's internal Point/Vector space, and station values come
 * from data set through SetStationData. Throughout, positive offsets mean right of the direction
 * of travel, except in CreatePerpendicular.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Routes
{
    public class CircularCurveSegment : ISegment
    {
        public CircularCurveSegment(CircularCurve curve)
        {
            CircularCurve = curve ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// Deep copies the curve, but labels, name and station data are not copied.
        /// </summary>
        public CircularCurveSegment(CircularCurveSegment other)
            : this(new CircularCurve(other.CircularCurve))
        {

        }

        /// <summary>
        /// Sets the labels on this instance and returns it for chaining, with the name formed as
        /// "start -&gt; end".
        /// </summary>
        public CircularCurveSegment WithLabel(string startLabel, string piLabel, string endLable)
        {
            StartLabel = startLabel;
            PILabel = piLabel;
            EndLabel = endLable;
            Name = StartLabel + " -> " + EndLabel;
            return this;
        }

        public CircularCurve CircularCurve { get; }

        public Length SegmentLength => CircularCurve.CurveLength;
        public Length StationAtStart => CircularCurve.StationAtPC;
        public Length StationAtEnd => CircularCurve.GetStation(CircularCurve.CurveLength);
        public double StationScaleFactor => CircularCurve.StationScaleFactor;
        public string StartLabel { get; private set; }
        public string PILabel { get; private set; }
        public string EndLabel { get; private set; }
        public string Name { get; private set; }
        public StationData TrueStationData => null;
        public StationData ScaledStationData => null;
        public double Bulge => CircularCurve.Bulge;


        private LengthUnit LengthUnit => CircularCurve.PI.Easting.Units;

        private Point ToInternalPoint(Projected2D projected2D)
        {
            return projected2D.ToPoint(LengthUnit);
        }

        private Projected2D ToProjected2DFromInternalPoint(Point point)
        {
            var projected2D = new Projected2D(point, LengthUnit);
            projected2D.CrsCode = CircularCurve.PI.CrsCode;
            return projected2D;
        }

        private double ToInternalDistance(Length length)
        {
            return length.ToUnitType(LengthUnit).Value;
        }

        private Length ToLengthFromInternalDistance(double value)
        {
            return Length.FromUnit(value, LengthUnit);
        }

        /// <summary>
        /// Rotates a by +90° and dots it with b, giving the 2D cross product a.X·b.Y − a.Y·b.X.
        /// </summary>
        private static double PerpDot(Vector a, Vector b)
        {
            var newA = new Vector(-a.Y, a.X);
            return Vector.Multiply(newA, b);
        }

        /// <summary>
        /// Verifies whether the direction p lies in the angular range from a to b
        /// </summary>
        /// <param name="a">The start direction of the range</param>
        /// <param name="b">The end direction of the range</param>
        /// <param name="p">The direction to test</param>
        /// <returns></returns>
        private static bool LiesBetween(Vector a, Vector b, Vector p)
        {
            // Tests whether p lies in the sweep turning clockwise from a to b, using a 1e-6
            // tolerance on unnormalized cross products. The first clause covers sweeps up to 180°,
            // and the second covers larger sweeps by excluding the opposite wedge. For example, a
            // = north, b = east and p = (1,1) give cross products 1, 1 and -1, so the result is
            // true.
            var AdotB = PerpDot(b, a);
            var AdotP = PerpDot(p, a);
            var BdotP = PerpDot(p, b);
            return AdotB >= -1e-6 && AdotP >= -1e-6 && BdotP <= 1e-6 || AdotB < 1e-6 && !(AdotP < 1e-6 && BdotP > -1e-6);
        }

        public bool IsPerpendicularToSegment(Projected2D testPosition)
        {
            var testVector = ToInternalPoint(testPosition) - ToInternalPoint(CircularCurve.CP);
            return IsOnSegment(testVector);
        }

        public bool IsOnSegment(Vector p)
        {
            // The arguments are swapped by turn direction so the sweep given to LiesBetween always
            // runs clockwise.
            return CircularCurve.IsClockwise ? LiesBetween(CircularCurve.CPtoPC, CircularCurve.CPtoPT, p) : LiesBetween(CircularCurve.CPtoPT, CircularCurve.CPtoPC, p);
        }

        /// <summary>
        /// Gives the tangent direction at the foot of the radial through the position, flipped on
        /// clockwise curves so it follows travel. It does not check that the position lies within
        /// the arc.
        /// </summary>
        public Angle GetForwardBearingForPol(Projected2D testPosition)
        {
            var testVector = ToInternalPoint(testPosition) - CircularCurve.CPPoint;
            testVector.Normalize();

            var perpToTestVector = ElleVo.Common.Extensions.VectorExtensions.GetPerpendicular(testVector);
            if (CircularCurve.IsClockwise)
            {
                perpToTestVector *= -1;
            }
            return perpToTestVector.GetBearing();
        }

        public SegmentTrackingData ProjectToSegment(Projected2D testPosition)
        {
            var data = new SegmentTrackingData(testPosition, this);

            var testVector = ToInternalPoint(testPosition) - CircularCurve.CPPoint;

            if (IsPerpendicularToSegment(testPosition))
            {
                data.IsPerpendicularToSegment = true;

                // Perpendicular is PC -> PT
                var testVectorNorm = testVector;
                testVectorNorm.Normalize();

                var closesPoint = CircularCurve.CPPoint + testVectorNorm * ToInternalDistance(CircularCurve.Radius);
                data.ClosestPointOnSegment = ToProjected2DFromInternalPoint(closesPoint);

                data.DistanceFromPerpendicular = Length.Empty;
                // A positive value means inside the circle, and the sign is flipped on
                // counterclockwise curves, so positive always means right of travel. For example,
                // on a clockwise curve with R = 100, a point 95 from the centre gives +5.
                data.OffSegmentDistance = CircularCurve.Radius - ToLengthFromInternalDistance(testVector.Length);
                if (!CircularCurve.IsClockwise)
                {
                    data.OffSegmentDistance *= -1;
                }

                // AngleBetween returns degrees, so the value is converted to radians for the arc
                // length. For example, 30° on R = 100 gives about 52.36.
                var angle = Vector.AngleBetween(CircularCurve.CPtoPC, testVectorNorm);
                data.AlongSegmentDistance = CircularCurve.Radius * Math.Abs(angle * Math.PI / 180);

                data.Station = CircularCurve.GetStation(data.AlongSegmentDistance);

                var perpToTestVector = ElleVo.Common.Extensions.VectorExtensions.GetPerpendicular(testVectorNorm);
                if (CircularCurve.IsClockwise)
                {
                    perpToTestVector *= -1;
                }
                data.ForwardBearing = perpToTestVector.GetBearing();
            }
            else
            {
                data.IsPerpendicularToSegment = false;
                // Project onto the back or forward tangent, whichever is closer
                var distanceBack = Vector.Multiply(testVector, CircularCurve.BackTangent);
                var distanceForward = Vector.Multiply(testVector, CircularCurve.ForwardTangent);

                if (distanceBack > distanceForward)
                {
                    // Distance to PC
                    data.ClosestPointOnSegment = CircularCurve.PC;
                    // The back tangent points backward along the route, so it is reversed to give
                    // the direction of travel at the PC.
                    data.ForwardBearing = CircularCurve.BackAzimuth.AddDegrees(180).NormalizePositive();
                    data.Station = CircularCurve.StationAtPC;

                    var vectProjected = distanceBack / CircularCurve.BTdotBT * CircularCurve.BackTangent;
                    // The centre-to-PC radial is perpendicular to the back tangent, so this
                    // projection is the distance along the tangent from the PC radial. It is made
                    // negative to mark positions before the curve, while positions past the PT
                    // stay positive.
                    data.DistanceFromPerpendicular = ToLengthFromInternalDistance(-vectProjected.Length);
                }
                else
                {
                    // Distance to PT
                    data.ClosestPointOnSegment = CircularCurve.PT;
                    data.ForwardBearing = CircularCurve.ForwardAzimuth;
                    data.Station = CircularCurve.GetStation(CircularCurve.CurveLength);

                    var vectProjected = distanceForward / CircularCurve.FTdotFT * CircularCurve.ForwardTangent;
                    data.DistanceFromPerpendicular = ToLengthFromInternalDistance(vectProjected.Length);
                }
            }
            return data;
        }

        public Length SetStationData(Length station, double stationScaleFactor)
        {
            return CircularCurve.SetStationData(station, stationScaleFactor);
        }

        public ISegment CreateOffset(Length distance)
        {
            Length newRadius;
            // A clockwise curve's centre lies to the right, so a positive (rightward) offset
            // shrinks the radius. For example, R = 100 with an offset of 10 gives 90 on a
            // clockwise curve and 110 on a counterclockwise one.
            if (CircularCurve.IsClockwise)
            {
                newRadius = CircularCurve.Radius - distance;
            }
            else
            {
                newRadius = CircularCurve.Radius + distance;
            }

            // This point lies on the offset arc along the PC radial. The PI is found by stepping
            // back along the back tangent by the subtangent scaled by the radius ratio, so the
            // centre and tangent directions are unchanged. Labels and station data are not carried
            // over.
            var newCP = CircularCurve.CPPoint + CircularCurve.CPtoPC * ToInternalDistance(newRadius);
            var subtangent = CircularCurve.Subtangent * (newRadius / CircularCurve.Radius);
            var newPILocation = newCP + CircularCurve.BackTangent * -ToInternalDistance(subtangent);
            var circularCurve = new CircularCurve(ToProjected2DFromInternalPoint(newPILocation), CircularCurve.BackTangent, CircularCurve.ForwardTangent, newRadius);

            return new CircularCurveSegment(circularCurve);
        }

        public LineSegment CreatePerpendicular(Length distanceFromStartOfSegment, Length startOfLineOffset, Length endOfLineOffset)
        {
            var vector = GetVectorFromCPToPointOnLine(distanceFromStartOfSegment);
            var distance = ToInternalDistance(CircularCurve.Radius);

            // Both ends lie on the radial at the given arc distance. Positive offsets move toward
            // the centre here whatever the turn direction.
            var start = CircularCurve.CPPoint + vector * (distance - ToInternalDistance(startOfLineOffset));
            var end = CircularCurve.CPPoint + vector * (distance - ToInternalDistance(endOfLineOffset));
            return new LineSegment(ToProjected2DFromInternalPoint(start), ToProjected2DFromInternalPoint(end));
        }
        public Length GetStation(Length alongLineDistance)
        {
            return StationAtStart + alongLineDistance * CircularCurve.StationScaleFactor;
        }

        /// <summary>
        /// Divides by the scale factor, whereas GetStation multiplies, so this is the
        /// inverse of GetStation.
        /// </summary>
        public Length GetDistanceFromStart(Length station)
        {
            return (station - StationAtStart) * (1.0 / CircularCurve.StationScaleFactor);
        }

        public Projected2D CreatePointOnLine(Length distanceFromStartOfSegment, Length offlineDistance)
        {
            // Only distances beyond the arc end return Projected2D.Invalid.
            if (distanceFromStartOfSegment > SegmentLength)
            {
                return Projected2D.Invalid;
            }

            var vector = GetVectorFromCPToPointOnLine(distanceFromStartOfSegment);
            var distance = ToInternalDistance(CircularCurve.Radius);
            var offline = distance + ToInternalDistance(offlineDistance);
            // Positive offline moves outward on counterclockwise curves and inward on clockwise
            // ones, so positive is right of travel in both.
            if (CircularCurve.IsClockwise)
            {
                offline = distance - ToInternalDistance(offlineDistance);
            }

            var newPoint = CircularCurve.CPPoint + vector * offline;
            return ToProjected2DFromInternalPoint(newPoint);
        }

        private Vector GetVectorFromCPToPointOnLine(Length distanceFromStartOfSegment)
        {
            // The angle is the arc fraction times the deflection in degrees. WPF Matrix.Rotate
            // turns counterclockwise in a y-up frame, so the negated angle turns clockwise for a
            // positive deflection. For example, halfway along a 90° clockwise curve rotates CPtoPC
            // by 45° clockwise.
            var angle = ToInternalDistance(distanceFromStartOfSegment) / ToInternalDistance(SegmentLength) * CircularCurve.DeflectionAngle.DecimalDegrees;
            var rotation = Matrix.Identity;
            rotation.Rotate(-angle);
            return rotation.Transform(CircularCurve.CPtoPC);
        }

        public Projected2D GetLaybackTargetPosition(Length distanceFromStartOfSegment, Length laybackDistance)
        {
            var vector = GetVectorFromCPToPointOnLine(distanceFromStartOfSegment);
            // The point on the arc is passed with the travel-direction tangent bearing, using the
            // same flip as GetForwardBearingForPol.
            var point = CircularCurve.CPPoint + vector * ToInternalDistance(CircularCurve.Radius);
            var perp = ElleVo.Common.Extensions.VectorExtensions.GetPerpendicular(vector);
            if (CircularCurve.IsClockwise)
            {
                perp *= -1;
            }

            return SegmentTrackingData.GetLaybackTargetPosition(ToProjected2DFromInternalPoint(point), laybackDistance, perp.GetBearing());
        }

        public double GetLineScaleFactor()
        {
            // Line scale factor between the PC and PT from the working geodesy.
            return Geodesy.Instance.Working.LineScaleFactor(CircularCurve.PC, CircularCurve.PT);
        }
    }
}
