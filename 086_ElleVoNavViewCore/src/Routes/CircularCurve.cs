/*
 * Models a horizontal circular curve defined by a point of intersection (PI), back and forward
 * tangent directions and a radius. The constructor derives the tangent points, centre, lengths,
 * turn direction and bulge once, and afterwards only the station data can change, through
 * SetStationData. Geometry is computed as WPF Point and Vector values in the PI easting's unit and
 * converted back to Projected2D carrying the PI's CRS code. GetStation gives meaningful results
 * only after SetStationData has run. PIFromCC works the other way, recovering a PI from the
 * tangent points and the centre.
 */
using System;
using System.Windows;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Routes
{
    /// <summary>
    /// In internal coordinates the PI is defined in terms of and returns units.
    /// The PC, PT, CP, CPPoint, Radius, Subtangent, LongChord, CPtoPt, CPtoPT, BackAzimuth, ForwardAzimuth, CurveLength
    /// are also recorded in internal coordinates and returns units.
    /// </summary>
    public class CircularCurve
    {
        public CircularCurve(Projected2D pi, Vector backTangent, Vector forwardTangent, Length radius)
        {
            if (!pi.IsValid || radius.IsEmpty || !radius.IsValid)
            {
                throw new ArgumentException();
            }

            // A zero cross product within double.Epsilon means the tangents are parallel or
            // opposite, for which no deflection exists.
            if ((Vector.CrossProduct(backTangent, forwardTangent)).IsEqualTo(0, double.Epsilon))
            {
                throw new ArgumentException("Tangents are collinear");
            }

            PI = pi;
            // Vector is a struct, so this normalizes the parameter copies. Unit tangents make the
            // later "tangent × distance" products true distances. The back tangent points from the
            // PI toward the PC, and the forward tangent points from the PI toward the PT.
            backTangent.Normalize();
            forwardTangent.Normalize();
            BackTangent = backTangent;
            ForwardTangent = forwardTangent;

            BackAzimuth = BackTangent.GetBearing();
            ForwardAzimuth = ForwardTangent.GetBearing();

            BTdotBT = Vector.Multiply(BackTangent, BackTangent);
            FTdotFT = Vector.Multiply(ForwardTangent, ForwardTangent);

            // The negated back tangent is the incoming travel direction. AngleBetween is positive
            // counterclockwise, so negating it makes clockwise positive. For example, travelling
            // north and turning east: AngleBetween((0,1),(1,0)) = -90, so the deflection is +90
            // and the curve is clockwise.
            DeflectionAngle = Angle.FromDegrees(-Vector.AngleBetween(-backTangent, forwardTangent));
            IsClockwise = DeflectionAngle.DecimalDegrees > 0;

            Radius = radius.ToUnitType(LengthUnit);

            // Tangent length from the PI to the PC or PT is R·tan(|Δ|/2). For example, R = 100 and
            // Δ = 90° give 100.
            Subtangent = Radius * Math.Tan(Math.Abs(DeflectionAngle.Radians) / 2);

            var PILocation = ToInternalPoint(PI);
            var pcLocation = PILocation + (backTangent * ToInternalDistance(Subtangent));
            var ptLocation = PILocation + (forwardTangent * ToInternalDistance(Subtangent));
            PC = ToProjected2DFromInternalPoint(pcLocation);
            PT = ToProjected2DFromInternalPoint(ptLocation);

            LongChord = Length.FromProjected2D((ptLocation - pcLocation).Length);
            // The perpendicular's sign depends on the turn direction so that CPtoPC and CPtoPT
            // point from the centre out to the PC and PT. The centre is then found by stepping
            // back from the PC by one radius.
            if (IsClockwise)
            {
                CPtoPC = ElleVo.Common.Extensions.VectorExtensions.GetPerpendicular(backTangent) * -1;
                CPtoPT = ElleVo.Common.Extensions.VectorExtensions.GetPerpendicular(forwardTangent);
            }
            else
            {
                CPtoPC = ElleVo.Common.Extensions.VectorExtensions.GetPerpendicular(backTangent);
                CPtoPT = ElleVo.Common.Extensions.VectorExtensions.GetPerpendicular(forwardTangent) * -1;
            }

            CPPoint = pcLocation + (CPtoPC * -ToInternalDistance(Radius));
            CP = ToProjected2DFromInternalPoint(CPPoint);
            // Arc length is R·|Δ| with Δ in radians, for example 100 × π/2 ≈ 157.08.
            CurveLength = Radius * Math.Abs(DeflectionAngle.Radians);

            // ArcTanBulge
            Bulge = Math.Tan(-DeflectionAngle.Radians / 4);
        }

        /// <summary>
        /// Rebuilds all derived geometry from the PI, tangents and radius. StationAtPC and
        /// StationScaleFactor are not carried over and stay at their defaults.
        /// </summary>
        public CircularCurve(CircularCurve other)
            : this(other.PI, other.BackTangent, other.ForwardTangent, other.Radius)
        {

        }

        /// <summary>
        /// Every internal double in this class is expressed in the PI easting's unit.
        /// </summary>
        private LengthUnit LengthUnit => PI.Easting.Units;

        private int CrsCode => PI.CrsCode;

        private Point ToInternalPoint(Projected2D projected2D)
        {
            return projected2D.ToPoint(LengthUnit);
        }

        private Projected2D ToProjected2DFromInternalPoint(Point point)
        {
            var projected2D = new Projected2D(point, LengthUnit);
            projected2D.CrsCode = CrsCode;
            return projected2D;
        }

        private double ToInternalDistance(Length length)
        {
            return length.ToUnitType(LengthUnit).Value;
        }

        public Projected2D PI { get; private set; }
        public Projected2D PC { get; private set; }
        public Projected2D PT { get; private set; }
        public Projected2D CP { get; private set; }
        public Point CPPoint { get; private set; }
        public Length Radius { get; private set; }
        public Angle DeflectionAngle { get; private set; }
        public Length CurveLength { get; private set; }
        public Length Subtangent { get; private set; }
        public Length LongChord { get; private set; }
        public bool IsClockwise { get; private set; }
        public Angle BackAzimuth { get; private set; }
        public Angle ForwardAzimuth { get; private set; }
        public Vector BackTangent { get; private set; }
        public Vector ForwardTangent { get; private set; }
        public Vector CPtoPC { get; private set; }
        public Vector CPtoPT { get; private set; }
        public double BTdotBT { get; private set; }
        public double FTdotFT { get; private set; }
        public Length StationAtPC { get; private set; }
        public double StationScaleFactor { get; private set; }
        public double Bulge { get; }


        /// <summary>
        /// Given an station at the PC and the station scale factor that gives the conversion scale factor for generic distances to station returns the station at the 
        /// end of the curve
        /// </summary>
        /// <param name="stationAtPC"></param>
        /// <param name="stationScaleFactor"></param>
        /// <returns></returns>
        public Length SetStationData(Length stationAtPC, double stationScaleFactor)
        {
            if (!stationAtPC.IsValid)
            {
                throw new ArgumentException();
            }

            this.StationAtPC = stationAtPC;
            this.StationScaleFactor = stationScaleFactor;

            // End of Curve Station
            return stationAtPC + CurveLength * stationScaleFactor;
        }

        /// <summary>
        /// Given a distance from the PC to a point along the curve returns the station at that point
        /// </summary>
        /// <param name="alongLineDistance"></param>
        /// <returns></returns>
        public Length GetStation(Length alongLineDistance)
        {
            // Linear in distance from the PC; it relies on values stored by SetStationData.
            return StationAtPC + alongLineDistance * StationScaleFactor;
        }


        /// <summary>
        /// The bearing from the centre to the PI bisects the central angle from PC to PT. The value
        /// named subtangent here is R·sec(Δ/2) − R, so the centre-to-PI distance is R·sec(Δ/2). For
        /// example, R = 100 and Δ = 90° give about 141.42. Raw Projected2DValue numbers are used,
        /// and no CRS code is set on the result.
        /// </summary>
        public static Projected2D PIFromCC(Projected2D pc, Projected2D cc, Projected2D pt, Length radius)
        {
            var bearingPC = Angle.Bearing(cc, pc);
            var deflectionAngle = Angle.Bearing(cc, pt) - bearingPC;
            deflectionAngle = deflectionAngle.Normalize();

            var justRadius = radius.Projected2DValue;
            var subtangent = justRadius * (1/Math.Cos(Math.Abs(deflectionAngle.Radians) / 2)) - justRadius;
            var bearingPI = bearingPC + deflectionAngle / 2;
            Vector vectorCCtoPI = VectorExtensions.BearingToVector(bearingPI.DecimalDegrees);

            return new Projected2D(new Point(cc.Easting.Projected2DValue, cc.Northing.Projected2DValue) + vectorCCtoPI * (justRadius + subtangent));
        }
    }
}
