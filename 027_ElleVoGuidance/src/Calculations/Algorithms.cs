/*
 * Computes guidance figures between two points, and between a point and a route segment. The
 * point-to-point overload takes true distance and azimuth from the working geodesy's inverse. It
 * takes grid deltas, bearing and distances from projected coordinates, adding a third dimension
 * only when both elevations are valid. It then derives the relative velocity, the velocity made
 * good and the time to intercept. The point-to-route overload chooses a segment, splits the body's
 * velocity into along-track and cross-track parts, and reuses the point-to-point overload for the
 * segment's end points.
 */
using System;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.Extensions;

using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;

using ElleVo.Guidance.Models;

using ElleVo.NavViewCore.Routes;

using System.Windows;
using System.Windows.Media.Media3D;

namespace ElleVo.Guidance.Calculations
{
    public static class Algorithms
    {
        /// <summary>
        /// Grid values come from projected easting and northing, so they can differ from the
        /// geodesic HorizDistanceTrue and Azimuth computed just below.
        /// </summary>
        public static PointToPointTracking Calculate( TimeSpan systemTime, IGuidancePoint from, IGuidancePoint to )
        {
            if ( from == null ) throw new ArgumentNullException( nameof( from ) );

            if ( to == null ) throw new ArgumentNullException( nameof( to ) );

            PointToPointTracking pointToPoint = new PointToPointTracking()
            {
                SystemTime = systemTime,

                FromPointName = from.Name,
                ToPointName = to.Name
            };

            // No approximations.
            Geodesy.Instance.Working.Inverse( from.Geographic2D, to.Geographic2D, out Length horizDistanceTrue, out Angle azimuth );
            pointToPoint.LineData.HorizDistanceTrue = horizDistanceTrue;
            pointToPoint.LineData.Azimuth = azimuth;

            Projected2D fromPoint = from.Geographic2D.Projected2D;
            Projected2D toPoint = to.Geographic2D.Projected2D;

            // The 3D branch runs only when both elevations are valid, so the elevation checks
            // inside it always pick the real elevation.
            if ( from.Elevation.IsValid && to.Elevation.IsValid )
            {
                Vector3D p1 = new Vector3D( fromPoint.Easting.Metres, fromPoint.Northing.Metres, from.Elevation.IsValid ? from.Elevation.Metres : 0.0 );
                Vector3D p2 = new Vector3D( toPoint.Easting.Metres, toPoint.Northing.Metres, to.Elevation.IsValid ? to.Elevation.Metres : 0.0 );

                pointToPoint.FromPoint3D = new Point3D( fromPoint.Easting.Projected2DValue, fromPoint.Northing.Projected2DValue, from.Elevation.ElevationValue );
                pointToPoint.ToPoint3D = new Point3D( toPoint.Easting.Projected2DValue, toPoint.Northing.Projected2DValue, to.Elevation.ElevationValue );

                Vector3D line = p2 - p1;

                DeltaChange deltaChange = new DeltaChange() { X = Length.FromMetres( line.X ), Y = Length.FromMetres( line.Y ), Z = Length.FromMetres( line.Z ) };

                pointToPoint.LineData.DeltaGrid.X = deltaChange.X;
                pointToPoint.LineData.DeltaGrid.Y = deltaChange.Y;
                pointToPoint.LineData.DeltaGrid.Z = deltaChange.Z;

                pointToPoint.LineData.SlopeDistanceGrid = Length.FromMetres( line.Length );
                pointToPoint.LineData.VertDistance = Length.FromMetres( line.Z );
                pointToPoint.LineData.Bearing = Angle.Bearing( deltaChange.X, deltaChange.Y );

                // WPF returns this angle in degrees, measured from straight up: 0 is vertical
                // upward, 90 is level and 180 is straight down. For example, a line of (100, 0,
                // 100) gives 45.
                double deltazDegrees = Vector3D.AngleBetween( new Vector3D( 0, 0, 1 ), line );
                pointToPoint.LineData.Declination = Angle.FromDegrees( deltazDegrees );

                // This must come after the slope distance and declination are taken from the full
                // vector. For example, a line of (30, 40, 120) gives a slope of 130 and, once Z is
                // zeroed, a horizontal distance of 50.
                line.Z = 0.0;
                pointToPoint.LineData.HorizDistanceGrid = Length.FromMetres( line.Length );
            }
            else
            {
                // Without both elevations everything is planar: the vertical change is zero,
                // Declination is left unset and the slope distance equals the horizontal distance.
                pointToPoint.LineData.VertDistance = Length.FromMetres( 0.0 );

                Vector fromV = new Vector( fromPoint.Easting.Metres, fromPoint.Northing.Metres );
                Vector toV = new Vector( toPoint.Easting.Metres, toPoint.Northing.Metres );

                pointToPoint.FromPoint3D = new Point3D( fromPoint.Easting.Projected2DValue, fromPoint.Northing.Projected2DValue, 0.0 );
                pointToPoint.ToPoint3D = new Point3D( toPoint.Easting.Projected2DValue, toPoint.Northing.Projected2DValue, 0.0 );

                Vector line = toV - fromV;

                DeltaChange deltaChange = new DeltaChange() { X = Length.FromMetres( line.X ), Y = Length.FromMetres( line.Y ), Z = Length.FromMetres( 0.0 ) };

                pointToPoint.LineData.DeltaGrid.X = deltaChange.X;
                pointToPoint.LineData.DeltaGrid.Y = deltaChange.Y;
                pointToPoint.LineData.DeltaGrid.Z = deltaChange.Z;

                pointToPoint.LineData.HorizDistanceGrid = Length.FromMetres( line.Length );
                pointToPoint.LineData.SlopeDistanceGrid = pointToPoint.LineData.HorizDistanceGrid;
                pointToPoint.LineData.Bearing = Angle.Bearing( deltaChange.X, deltaChange.Y );
            }

            // Distance and velocity relations are very simple and rely on the velocity vector, addition of velocity vectors, etc.

            // Calculate velocity in the plane of the reference frame.
            double velEast = 0.0;
            double velNorth = 0.0;
            double velUp = 0.0;

            // Only IGuidanceBody points carry velocity, so a plain point adds zero. CMG is set
            // only when "from" is a body.
            IGuidanceBody fromBody = from as IGuidanceBody;
            IGuidanceBody toBody = to as IGuidanceBody;

            if ( fromBody != null )
            {
                velEast = fromBody.VelocityEast.MetresPerSecond;
                velNorth = fromBody.VelocityNorth.MetresPerSecond;
                velUp = fromBody.VelocityUp.MetresPerSecond;

                pointToPoint.CMG = Angle.Bearing( fromBody.VelocityEast, fromBody.VelocityNorth );
            }

            // If to but not from, we are getting the closing rate.
            // If from but not to, we are getting the opening rate.
            // If neither, we are getting the rate between the two, which is kind of weird.
            if ( toBody != null )
            {
                // The relative velocity is the from-velocity minus the to-velocity.
                velEast -= toBody.VelocityEast.MetresPerSecond;
                velNorth -= toBody.VelocityNorth.MetresPerSecond;
                velUp -= toBody.VelocityUp.MetresPerSecond;
            }

            double horzR = Math.Sqrt( velEast * velEast + velNorth * velNorth );
            Angle horrZBearing = Angle.Bearing( velEast, velNorth );

            // This projects the horizontal relative velocity onto the true azimuth, and it is
            // positive when closing. For example, a speed of 10 heading 90 against an azimuth of
            // 60 gives 10·cos 30 = 8.66. ResidualVMG is then 10 − 8.66 = 1.34, a speed difference
            // rather than a perpendicular component.
            double horzvMgR = horzR * Math.Cos( azimuth.Radians - horrZBearing.Radians );
            pointToPoint.HorzVMG = Speed.FromMetersPerSecond( horzvMgR );
            pointToPoint.ResidualVMG = Speed.FromMetersPerSecond( horzR - horzvMgR );
            pointToPoint.VertVMG = Speed.FromMetersPerSecond( velUp );

            if ( from.Elevation.IsValid && to.Elevation.IsValid )
            {
                // With both elevations, VMG is the full 3D magnitude of the relative velocity,
                // negative when the points move apart. It is not the along-line component.
                double rR = Math.Sqrt( horzR * horzR + velUp * velUp );
                // This sign test is a dot product of the along-line and vertical velocity with the
                // horizontal and vertical distances. For example, an along-line velocity of 0 and
                // a velocity up of −2 against a vertical distance of 50 give −100, so rR becomes
                // negative.
                if ( horzvMgR * pointToPoint.LineData.HorizDistanceTrue.Metres + velUp * pointToPoint.LineData.VertDistance.Metres < 0.0 ) rR = -rR;
                pointToPoint.VMG = Speed.FromMetersPerSecond( rR );
            }
            else
            {
                pointToPoint.VMG = pointToPoint.HorzVMG;
            }

            // A time is given only when closing faster than 1e-4 m/s. Zero, tiny or opening rates
            // leave TTI and TOI null, which also avoids dividing by zero.
            if ( pointToPoint.VMG.MetresPerSecond > 1e-4 )
            {
                double distance = pointToPoint.LineData.HorizDistanceTrue.Metres * pointToPoint.LineData.HorizDistanceTrue.Metres +
                    pointToPoint.LineData.VertDistance.Metres * pointToPoint.LineData.VertDistance.Metres;

                // The straight-line distance combines the geodesic horizontal distance with the
                // vertical change. For example, 300 m and 400 m give 500 m, which at a VMG of 5
                // m/s is a TTI of 100 s.
                distance = Math.Sqrt( distance );

                pointToPoint.TTI = TimeSpan.FromSeconds( distance / pointToPoint.VMG.MetresPerSecond );
                // TOI is added to the local or UTC clock, whichever the display preference names.
                pointToPoint.TOI = DateTimePreferences.DateTimeKindDisplay == DateTimeKind.Local ? TimeController.LocalNow + pointToPoint.TTI : TimeController.UtcNow + pointToPoint.TTI;
            }
            else
            {
                pointToPoint.TOI = null;
                pointToPoint.TTI = null;
            }

            return pointToPoint;
        }
        
        // Returns null if not on or forced to route. The GenericGuidancePoint, the RouteTracker, and SegmentKind must be valid.
        // The "to" point must always be valid.
        public static PointToRouteTracking Calculate( TimeSpan systemTime, IGuidancePoint from, RouteTracker routeTracker, ISegment forcedSegment = null )
        {
            // This stays null, and is returned, when no projection onto the route is found.
            PointToRouteTracking pointToRouteTracking = null;

            // If we are forcing we need to set back to the route if we are not perpendicular to the segment, or unforced.
            SegmentTrackingData segmentTrackingData = null;

            if ( forcedSegment != null )
            {
                segmentTrackingData = routeTracker.ProjectToSegment( from.Geographic2D.Projected2D, forcedSegment );

                // A forced segment is kept only when the point projects perpendicularly onto it.
                // Otherwise the code falls back to projecting onto the whole route.
                if ( !segmentTrackingData.IsPerpendicularToSegment )
                {
                    segmentTrackingData = null;
                }
            }
            
            // If we don't have a segment to force to, then we use current tracking data for the route as a whole.
            if ( forcedSegment == null || segmentTrackingData == null )
            {
                // ProjectToRoute can return null, for example when the point is off the route. The
                // caller then gets null.
                segmentTrackingData = routeTracker.ProjectToRoute( from.Geographic2D.Projected2D );
            }

            if ( segmentTrackingData == null )
            {
                return pointToRouteTracking;
            }

            pointToRouteTracking = new PointToRouteTracking()
            {
                SystemTime = systemTime,
                SegmentTrackingData = segmentTrackingData
            };

            ISegment segment = segmentTrackingData.Segment;
            pointToRouteTracking.Segment = segment;

            // Uses the projection of segment plus azimuth of projected segment.
            if ( from is IGuidanceBody body )
            {
                // Alpha is the segment's forward bearing, clockwise from north. Along = E·sin α +
                // N·cos α, and cross = E·cos α − N·sin α, which is positive to the right of the
                // track. For example, α = 90 with E = 5 and N = 2 gives along 5 and cross −2.
                double rad = segmentTrackingData.ForwardBearing.Radians;
                double cosAlpha = Math.Cos( rad );
                double sinAlpha = Math.Sin( rad );

                pointToRouteTracking.AlongLineVelocity = body.VelocityEast.Multiply( sinAlpha ).Add( body.VelocityNorth.Multiply( cosAlpha ) );
                pointToRouteTracking.CrossTrackVelocity = body.VelocityEast.Multiply( cosAlpha ).Subtract( body.VelocityNorth.Multiply( sinAlpha ) );
            }

            Projected2D start = null;
            Projected2D end = null;

            // Only straight and circular-curve segments supply end points, a curve using its PC
            // and PT. For other kinds of segment, SegmentDetails, ToStartOfSegment and
            // ToEndOfSegment stay unset.
            if ( segment is LineSegment )
            {
                var straightSegment = segment as LineSegment;
                start = straightSegment.Start;
                end = straightSegment.End;
            }
            else if ( segment is CircularCurveSegment )
            {
                var circularCurveSegment = segment as CircularCurveSegment;
                start = circularCurveSegment.CircularCurve.PC;
                end = circularCurveSegment.CircularCurve.PT;
            }

            if ( start != null && end != null )
            {
                // The names SOL and EOL become the FromPointName and ToPointName of the nested
                // results.
                GuidancePoint startOfSegmentPoint = new GuidancePoint( "SOL" ) { Geographic2D = start.ToGeographic2D() };
                GuidancePoint endOfSegmentPoint = new GuidancePoint( "EOL" ) { Geographic2D = end.ToGeographic2D() };

                // These calculation are appropriate for fixed points, e.g., turning points, fixes, etc.
                pointToRouteTracking.SegmentDetails = Calculate( systemTime, startOfSegmentPoint, endOfSegmentPoint );

                // Here "from" is the caller's point, so any velocity it has drives the VMG and TTI
                // to each end of the segment.
                pointToRouteTracking.ToStartOfSegment = Calculate( systemTime, from, startOfSegmentPoint );
                pointToRouteTracking.ToEndOfSegment = Calculate( systemTime, from, endOfSegmentPoint );
            }
            
            return pointToRouteTracking;
        }
    }
}
