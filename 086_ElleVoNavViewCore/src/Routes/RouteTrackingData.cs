/*
 * Holds the results of tracking a position against a route. RouteTrackingData and
 * LaybackRouteTrackingData carry a station, offline distances and observed, target and reference
 * positions. SegmentTrackingData is the per-segment projection result; RouteTracker fills in its
 * route distances and attaches itself and the following segment's result. From these,
 * SegmentTrackingData lazily derives the true-distance and scaled-station views kept in
 * SegmentTrackingDataTrue and SegmentTrackingDataScaled.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using System;
using System.Windows;

namespace ElleVo.NavViewCore.Routes
{
    public class RouteTrackingData
    {
        public RouteTrackingData()
        {
            // Every value starts invalid, so an instance nobody filled can be recognised.
            ForwardAzimuth = Angle.Invalid;
            Station = Length.Invalid;
            OffLineDistance = Length.Invalid;
            AlongSegmentDistance = Length.Invalid;
            SegmentLength = Length.Invalid;
            ObservedPosition = LazyGeographic2D.CreateInvalid();
            TargetPosition = LazyProjected2D.CreateInvalid();
        }
        #region Fields

        public TimeSpan SystemTime { get; set; }

        public Angle ForwardAzimuth { get; set; }

        public Length Station { get; set; }

        public Length OffLineDistance { get; set; }

        public Length AlongSegmentDistance { get; set; }

        public Length SegmentLength { get; set; }

        public LazyGeographic2D ObservedPosition { get; set; }

        public LazyProjected2D TargetPosition { get; set; }

        /// <summary>
        /// A single shared instance built by the default constructor; its properties stay settable.
        /// </summary>
        public static RouteTrackingData Invalid = new RouteTrackingData();
        #endregion
    }

    public class LaybackRouteTrackingData : RouteTrackingData
    {
        /// <summary>
        /// Null until ReferenceOfflineDistance is first read, then holds the cached result.
        /// </summary>
        private Length? referenceOfflineDistance;

        public LaybackRouteTrackingData()
        {
            Layback = Length.Invalid;
            referenceOfflineDistance = null;
            ReferencePosition = Geographic2D.Invalid;
            ReferenceTargetPosition = Projected2D.Invalid;
        }

        #region Fields

        public Length Layback { get; set; }

   
        public Length ReferenceOfflineDistance
        {
            get
            {
                // Computed once only: later changes to ReferencePosition, ReferenceTargetPosition
                // or ForwardAzimuth do not refresh it.
                if (!referenceOfflineDistance.HasValue)
                {
                    Point targetPositionPoint = ReferenceTargetPosition.Projected2D.Point;
                    // A second point one bearing vector from the reference target turns
                    // ForwardAzimuth into a line through the target.
                    Point bearingEndPoint = targetPositionPoint + ForwardAzimuth.DecimalDegrees.BearingToVector();
                    Point referencePositionPoint = ReferencePosition.Projected2D.Point;

                    // The magnitude is the distance from that line; the sign comes from the side
                    // test below.
                    double referenceOfflineDistance = Math.Abs(referencePositionPoint.OffLineDistance(targetPositionPoint, bearingEndPoint));

                    int isLeft = PointHelpers.IsLeft(targetPositionPoint, bearingEndPoint, referencePositionPoint);

                    // When PointHelpers.IsLeft returns 1 the distance becomes negative; any other
                    // result leaves it positive.
                    if (isLeft == 1)
                    {
                        referenceOfflineDistance = -referenceOfflineDistance;
                    }

                    this.referenceOfflineDistance = Length.FromProjected2D(referenceOfflineDistance);
                }

                return this.referenceOfflineDistance.Value;
            }
        }

        public static LaybackRouteTrackingData Invalid = new LaybackRouteTrackingData();

        public LazyGeographic2D ReferencePosition { get; set; }

        public LazyProjected2D ReferenceTargetPosition { get; set; }
        #endregion
    }

    /// <summary>
    /// True-distance view of a segment projection, built by SegmentTrackingData only when the
    /// segment has true station data.
    /// </summary>
    public class SegmentTrackingDataTrue
    {
        #region Fields

        public Length AlongSegmentDistance { get; set; }

        public Length DistanceToEndOfSegment { get; set; }

        public Length OffSegmentDistance { get; set; }

        public Angle ForwardAzimuth { get; set; }

        public Length Station { get; set; }

        public Length RouteDistanceToEndOfRoute { get; set; }

        public Length RouteDistanceFromStartOfRoute { get; set; }

        public Angle NextForwardAzimuth { get; set; } = Angle.Invalid;
        #endregion
    }

    /// <summary>
    /// Scaled-station view of a segment projection, built only when the segment has scaled station
    /// data.
    /// </summary>
    public class SegmentTrackingDataScaled
    {
        #region Fields

        public Length Station { get; set; }

        public Length RouteDistanceToEndOfRoute { get; set; }

        public Length RouteDistanceFromStartOfRoute { get; set; }

        #endregion
    }

    public class SegmentTrackingData
    {
        #region Fields

        /// <summary>
        /// Lazy computes each view on its first read and keeps it. AlongSegmentDistance,
        /// OffSegmentDistance, RouteTracker and NextSegmentTrackingData must therefore be set
        /// before TrueTrackingData or ScaledTrackingData is read.
        /// </summary>
        private readonly Lazy<SegmentTrackingDataTrue> lazyTrueTrackingData;
        private readonly Lazy<SegmentTrackingDataScaled> lazyScaledTrackingData;

        public SegmentTrackingData(Projected2D testPosition, ISegment segment)
        {
            this.TestPosition = testPosition;
            this.Segment = segment;
            this.lazyTrueTrackingData = new Lazy<SegmentTrackingDataTrue>(this.CalculateTrueTrackingData);
            this.lazyScaledTrackingData = new Lazy<SegmentTrackingDataScaled>(this.CalculateScaledTrackingData);
        }


        private SegmentTrackingDataTrue CalculateTrueTrackingData()
        {
            // Without true station data there is no true view, and TrueTrackingData returns null.
            if (this.Segment.TrueStationData == null)
            {
                return null;
            }

            // Ratio of true to projected segment length in metres. With projected 1000 m and true
            // 998 m the ratio is 0.998, so an along distance of 500 becomes 499. The distance to
            // the segment end is then 998 - 499 = 499.
            double trueWEPercentage = this.Segment.TrueStationData.SegmentLength.Metres / this.Segment.SegmentLength.Metres;
            Length alongSegmentDistance = this.AlongSegmentDistance * trueWEPercentage;

            SegmentTrackingDataTrue final = new SegmentTrackingDataTrue()
            {
                ForwardAzimuth = this.Segment.TrueStationData.ForwardAzimuth,
                OffSegmentDistance = this.OffSegmentDistance * trueWEPercentage,
                AlongSegmentDistance = alongSegmentDistance,
                DistanceToEndOfSegment = this.Segment.TrueStationData.SegmentLength - alongSegmentDistance,
                Station = this.Segment.TrueStationData.GetStation(alongSegmentDistance)
            };

            // Same direction rule as RouteTracker's route distances, measured against the route's
            // true start and end stations instead.
            if (this.RouteTracker.IsForward)
            {
                final.RouteDistanceFromStartOfRoute = final.Station - this.RouteTracker.StationAtStartOfRouteTrue;
                final.RouteDistanceToEndOfRoute = this.RouteTracker.StationAtEndOfRouteTrue - final.Station;
            }
            else
            {
                final.RouteDistanceFromStartOfRoute = this.RouteTracker.StationAtStartOfRouteTrue - final.Station;
                final.RouteDistanceToEndOfRoute = final.Station - this.RouteTracker.StationAtEndOfRouteTrue;
            }

            // Reading this forces the next result's own lazy true view; missing next data or true
            // data leaves the azimuth invalid.
            final.NextForwardAzimuth = this.NextSegmentTrackingData?.TrueTrackingData?.ForwardAzimuth ?? Angle.Invalid;

            return final;
        }

        private SegmentTrackingDataScaled CalculateScaledTrackingData()
        {
            if (this.Segment.ScaledStationData == null)
            {
                return null;
            }

            SegmentTrackingDataScaled scaledTrackingData = new SegmentTrackingDataScaled();

            // The scaled station uses the projected along distance directly, with no length ratio
            // applied.
            scaledTrackingData.Station = this.Segment.ScaledStationData.GetStation(this.AlongSegmentDistance);

            if (this.RouteTracker.IsForward)
            {
                scaledTrackingData.RouteDistanceFromStartOfRoute = scaledTrackingData.Station - this.RouteTracker.StationAtStartOfRouteScaled;
                scaledTrackingData.RouteDistanceToEndOfRoute = this.RouteTracker.StationAtEndOfRouteScaled - scaledTrackingData.Station;
            }
            else
            {
                scaledTrackingData.RouteDistanceFromStartOfRoute = this.RouteTracker.StationAtStartOfRouteScaled - scaledTrackingData.Station;
                scaledTrackingData.RouteDistanceToEndOfRoute = scaledTrackingData.Station - this.RouteTracker.StationAtEndOfRouteScaled;
            }

            return scaledTrackingData;
        }

        #endregion
        #region Public Methods

        public SegmentTrackingData WithRouteTracker(IRouteTracker routeTracker)
        {
            // Changes and returns this same instance, so chained calls all modify one object.
            this.RouteTracker = routeTracker;
            return this;
        }

        public SegmentTrackingData WithNextSegmentTrackingData(SegmentTrackingData segmentTrackingData)
        {
            this.NextSegmentTrackingData = segmentTrackingData;
            return this;
        }

        #endregion
        #region Properties


        public IRouteTracker RouteTracker { get; private set; }

        public SegmentTrackingData NextSegmentTrackingData { get; private set; }

        public Projected2D TestPosition { get; private set; }

        public ISegment Segment { get; private set; }

        public bool IsPerpendicularToSegment { get; set; }

        public Projected2D ClosestPointOnSegment { get; set; }

        public Length AlongSegmentDistance { get; set; }

        public Length OffSegmentDistance { get; set; }

        public Length DistanceFromPerpendicular { get; set; }

        public Angle ForwardBearing { get; set; }

        public Length Station { get; set; }

        public Length WorkingUnitStation => this.Station.ToProjected2D();

        public Length RouteDistanceToEndOfRoute { get; set; }

        public Length RouteDistanceFromStartOfRoute { get; set; }

        public SegmentTrackingDataTrue TrueTrackingData => this.lazyTrueTrackingData.Value;

        public SegmentTrackingDataScaled ScaledTrackingData => this.lazyScaledTrackingData.Value;

        /// <summary>
        /// Starts from the closest point on the segment and moves along the segment's forward
        /// bearing.
        /// </summary>
        public Projected2D GetVesselTargetPosition(Length layback)
        {
            return GetLaybackTargetPosition(ClosestPointOnSegment, layback, ForwardBearing);
        }



        /// <summary>
        /// Gets the target position by moving a position by the layback along the forward bearing
        /// Returns a new Projected2D for the translated position
        /// </summary>
        public static Projected2D GetLaybackTargetPosition(Projected2D position, Length layback, Angle forwardBearing)
        {
            // An invalid position stays invalid, and a zero layback returns the given instance
            // itself rather than a copy.
            if (position.IsInvalid)
            {
                return Projected2D.Invalid;
            }

            if (layback == Length.Empty)
            {
                return position;
            }

            // The bearing counts clockwise from north, so north takes the cosine and east the
            // sine. At 90° a 10 m layback adds 10 m east and nothing north; a negative layback
            // moves the opposite way.
            Double radians = forwardBearing.Radians;

            Length northLayback = layback * (System.Math.Cos(radians));
            Length eastLayback = layback * (System.Math.Sin(radians));

            Projected2D targetPosition = new Projected2D(position.Easting + eastLayback, position.Northing + northLayback);
            // The result stays in the input's coordinate reference system.
            targetPosition.CrsCode = position.CrsCode;

            return targetPosition;
        }
        #endregion
    }
}
