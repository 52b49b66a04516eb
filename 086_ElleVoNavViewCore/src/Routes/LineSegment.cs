/*
 * Models a straight route segment between two projected coordinates. The constructor converts both
 * ends to Points in Start's easting unit and precomputes the direction vector, unit direction,
 * squared length and bearing, so later queries are plain vector arithmetic. Stationing maps a
 * distance along the line to station = StationAtStart + distance × StationScaleFactor; the
 * defaults are 0 and 1 until SetStationData changes them. The offset, perpendicular and
 * point-on-line helpers treat positive offsets as lying to the right of travel.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using System.Windows;

namespace ElleVo.NavViewCore.Routes
{
    public class LineSegment : ISegment
    {
        /// <summary>
        /// Absolute tolerance applied to raw dot products in internal units squared and to the
        /// perp-dot of unit vectors.
        /// </summary>
        private const double Epsilon = 1.0E-10;
        private Vector bNormal;

        /// <summary>
        /// All internal geometry uses Start's easting unit, so an End given in another unit is
        /// converted to match.
        /// </summary>
        private Point ToInternalPoint(Projected2D projected2D) => projected2D.ToPoint(LengthUnit);
        private Projected2D ToProjected2DFromInternalPoint(Point point) =>
            new Projected2D(point, LengthUnit) { CrsCode = Start.CrsCode };
        private double ToInternalDistance(Length length) => length.ToUnitType(LengthUnit).Value;
        private Length ToLengthFromInternalDistance(double value) => Length.FromUnit(value, LengthUnit);

        public LineSegment(Projected2D start, Projected2D end)
        {
            Start = start;
            End = end;
            StartPoint = ToInternalPoint(Start);
            EndPoint = ToInternalPoint(End);
            B = EndPoint - StartPoint;
            SegmentLength = ToLengthFromInternalDistance(B.Length);
            bNormal = B;
            bNormal.Normalize();
            bDotb = Vector.Multiply(B, B);// Dot(b,b)
            ForwardBearing = B.GetBearing();
            StationAtStart = Length.Empty;
            StationScaleFactor = 1.0;
        }
        public LineSegment(LineSegment other) : this(other.Start, other.End)
        {
        }

        /// <summary>
        /// Mutates this instance and returns it so calls can be chained, for example Name becomes
        /// "A -&gt; B".
        /// </summary>
        public LineSegment WithLabel(string startLabel, string endLabel)
        {
            StartLabel = startLabel;
            EndLabel = endLabel;
            Name = StartLabel + " -> " + EndLabel;
            return this;
        }

        public Projected2D Start { get; }
        public Projected2D End { get; }
        public Point StartPoint { get; }
        public Point EndPoint { get; }
        public Vector B { get; } // Vector(End - Start)
        public Vector LineDirection => bNormal;
        public Angle ForwardBearing { get; }
        public Length SegmentLength { get; }
        public Length StationAtStart { get; private set; }
        public double StationScaleFactor { get; private set; }
        /// <summary>
        /// Recomputed on each read, so it follows later SetStationData calls.
        /// </summary>
        public Length StationAtEnd => GetStation(SegmentLength);
        public StationData ScaledStationData { get; set; }
        public StationData TrueStationData { get; set; }
        public string StartLabel { get; private set; }
        public string EndLabel { get; private set; }
        public string Name { get; private set; }
        public double Bulge { get { return 0; } }
        /// <summary>
        /// The perpendicular foot lies within the segment when dot(T-Start, B) is in [0, |B|²].
        /// Example: B = (10,0) and T = (5,3) give 50 within [0,100], which is true; T = (12,3)
        /// gives 120, which is false.
        /// </summary>
        public bool IsPerpendicularToSegment(Projected2D testPosition)
        {
            // c = dot(T-Start, b)
            double c = Vector.Multiply(ToInternalPoint(testPosition) - StartPoint, B);
            return (-Epsilon <= c) && (c <= bDotb + Epsilon);
        }
        /// <summary>
        /// Splits the offset from Start into pbx, its projection onto B, and vR, the perpendicular
        /// residual. The off-segment distance is negative when T lies counterclockwise of B.
        /// Example: B = (10,0) and T = (5,3) give a cross product of 30, so the offset is -3, the
        /// along distance is 5 and the station is StationAtStart + 5×factor.
        /// </summary>
        public SegmentTrackingData ProjectToSegment(Projected2D testPosition)
        {
            SegmentTrackingData result = new SegmentTrackingData(testPosition, this)
            { ForwardBearing = ForwardBearing };
            Vector vT = ToInternalPoint(testPosition) - StartPoint;
            double c = Vector.Multiply(vT, B);
            var pbx = c / bDotb * B;
            Vector vR = vT - pbx;// T - P
            if (Vector.CrossProduct(B, vT) > 0)
                result.OffSegmentDistance = ToLengthFromInternalDistance(-vR.Length);
            else
                result.OffSegmentDistance = ToLengthFromInternalDistance(vR.Length);
            // Past the end, the closest point clamps to End and DistanceFromPerpendicular holds
            // the overshoot. Before the start (c < 0), the along distance is negative and is also
            // used as DistanceFromPerpendicular. For example, T = (-4,2) gives -4 for both, and
            // the station stays at StationAtStart.
            if (c >= 0)
            {
                result.AlongSegmentDistance = ToLengthFromInternalDistance(pbx.Length);
                if (pbx.Length <= B.Length)
                {
                    result.IsPerpendicularToSegment = true;
                    Point pClosestPointOnSegment = StartPoint + pbx;
                    Projected2D point = ToProjected2DFromInternalPoint(pClosestPointOnSegment);
                    result.ClosestPointOnSegment = point;
                    result.DistanceFromPerpendicular = Length.Empty;
                    result.Station = GetStation(result.AlongSegmentDistance);
                }
                else
                {
                    result.ClosestPointOnSegment = End;
                    result.DistanceFromPerpendicular = ToLengthFromInternalDistance(pbx.Length - B.Length);
                    result.Station = GetStation(SegmentLength);
                }
            }
            else
            {
                result.ClosestPointOnSegment = Start;
                result.AlongSegmentDistance = ToLengthFromInternalDistance(-pbx.Length);
                result.DistanceFromPerpendicular = result.AlongSegmentDistance;
                result.Station = StationAtStart;
            }
            return result;
        }
        /// <summary>
        /// Throws on an invalid station and returns the station at this segment's end, so it can
        /// seed the next segment. Example: 100 + 50 × 1.0002 = 150.01.
        /// </summary>
        public Length SetStationData(Length station, double stationScaleFactor)
        {
            if (!station.IsValid)
                throw new System.ArgumentException();
            StationAtStart = station;
            StationScaleFactor = stationScaleFactor;
            return station + SegmentLength * StationScaleFactor;
        }
        public Length GetStation(Length alongLineDistance)
        {
            return StationAtStart + alongLineDistance * StationScaleFactor;
        }
        public Length GetDistanceFromStart(Length station)
        {
            // Divides by the factor, so it inverts GetStation.
            return (station - StationAtStart) * (1.0 / StationScaleFactor);
        }
        /// <summary>
        /// Shifts both ends along the negated perpendicular, the same side that CreatePerpendicular
        /// calls right, so a positive distance moves the copy right. The new segment starts with
        /// default stationing.
        /// </summary>
        public ISegment CreateOffset(Length distance)
        {
            Vector u = bNormal.GetPerpendicular();
            Vector uOff = u * (-ToInternalDistance(distance));
            Point s = StartPoint + uOff;
            Point e = EndPoint + uOff;
            return new LineSegment(ToProjected2DFromInternalPoint(s), ToProjected2DFromInternalPoint(e));
        }
        /// <summary>
        /// The foot is placed along the infinite line, so a distance outside the segment still
        /// works. The offsets run right-positive, so -5 to 5 gives a 10-unit crossing line.
        /// </summary>
        public LineSegment CreatePerpendicular(Length distanceFromStartOfSegment, Length startOfLineOffset, Length endOfLineOffset)
        {
            Vector u = bNormal.GetPerpendicular();
            u *= -1;// point right
            Point x = StartPoint + ToInternalDistance(distanceFromStartOfSegment) * bNormal;
            Point s = x + u * ToInternalDistance(startOfLineOffset);
            Point e = x + u * ToInternalDistance(endOfLineOffset);
            return new LineSegment(ToProjected2DFromInternalPoint(s), ToProjected2DFromInternalPoint(e));
        }
        public Projected2D CreatePointOnLine(Length distanceFromStartOfSegment, Length offlineDistance)
        {
            Point pResult = StartPoint + bNormal * ToInternalDistance(distanceFromStartOfSegment);
            // A zero offset skips the perpendicular step.
            if (offlineDistance != Length.Empty)
            {
                Vector u = bNormal.GetPerpendicular();
                u *= -1;// point right
                pResult += u * ToInternalDistance(offlineDistance);
            }
            return new Projected2D(pResult, LengthUnit) { CrsCode = Start.CrsCode };
        }
        /// <summary>
        /// Treats both segments as infinite lines and solves Start + t·u = other.Start + s·d using
        /// the perp-dot form t = perp(w,v)/perp(u,v). Because u is a unit vector, t is a distance
        /// and is compared with this segment's length only. Example: this segment runs (0,0)–(10,0)
        /// and the other runs (4,-3)–(4,3), giving t = -4/-1 = 4, which is TIP at (4,0). Parallel
        /// lines return None with an invalid point.
        /// </summary>
        public IntersectionPoint Intersect(LineSegment other)
        {
            Vector vW = ToInternalPoint(other.Start) - StartPoint;
            Vector vU = bNormal;
            Vector vV = other.bNormal * -1;
            double dLnUV = vW.PerpDot(vV);
            double dULnUV = vU.PerpDot(vV);
            if(dULnUV.IsEqualTo(0, Epsilon))
            {
                return new IntersectionPoint()
                {
                    IntersectionType = IntersectionType.None,
                    Projected2D = Projected2D.Invalid
                };
            }
            double ndLnUV = dLnUV / dULnUV;
            Point pClosestPointOnSegment = StartPoint + ndLnUV * vU;
            IntersectionType it;
            if (ndLnUV < 0)// outside of start of segment
                it = IntersectionType.NFIP;
            else if (ndLnUV <= ToInternalDistance(SegmentLength))
                it = IntersectionType.TIP;
            else
                it = IntersectionType.PFIP;
            return new IntersectionPoint()
            {
                IntersectionType = it,
                Projected2D = ToProjected2DFromInternalPoint(pClosestPointOnSegment)
            };
        }
        /// <summary>
        /// Finds the point on the line and delegates to SegmentTrackingData, using this segment's
        /// forward bearing.
        /// </summary>
        public Projected2D GetLaybackTargetPosition(Length distanceFromStartOfSegment, Length laybackDistance)
        {
            Point pResult = StartPoint + bNormal * ToInternalDistance(distanceFromStartOfSegment);
            return SegmentTrackingData.GetLaybackTargetPosition(ToProjected2DFromInternalPoint(pResult), laybackDistance, ForwardBearing);
        }

        public double GetLineScaleFactor()
        {
            return Geodesy.Instance.Working.LineScaleFactor(Start, End);
        }
        /// <summary>
        /// Start's easting unit is the single unit for all internal points and distances.
        /// </summary>
        private LengthUnit LengthUnit => Start.Easting.Units;
        private readonly double bDotb;
        
        /// <summary>
        /// Shared placeholder instance built from invalid coordinates.
        /// </summary>
        public static LineSegment None = new LineSegment(Projected2D.Invalid, Projected2D.Invalid);
    }
}
