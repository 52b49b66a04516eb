/*
 * Builds elevation profiles along line and circular curve segments by sampling a DTM at fixed
 * distances, and cuts existing profiles down to a station range. The first Create samples from
 * segment start to end into ProfilePoint values ordered by distance along. The second Create
 * copies the points inside a range and interpolates new end points with ProfilePoint.Lerp, placing
 * them with the segment's station and position methods. The typed subclasses carry the segment
 * with its scale factor and grid length; ray segments yield no profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.DTM;

namespace ElleVo.NavViewCore.Routes
{
    /// <summary>
    /// One profile sample: station, projected position and the elevation returned by the DTM query.
    /// </summary>
    public struct ProfilePoint
    {
        public Length Station { get; set; }

        public Projected2D Projected2D { get; set; }

        public Length Elevation { get; set; }


        /// <summary>
        /// Interpolates elevation linearly by station between two points that must bracket the
        /// station. Stations 100 m and 200 m with elevations −20 m and −30 m give, at 150 m, a
        /// fraction of 0.5 and −25 m. The returned point has no position; callers set it.
        /// </summary>
        public static ProfilePoint Lerp(ProfilePoint value1, ProfilePoint value2, Length station)
        {
            if (station < value1.Station)
            {
                throw new ArgumentOutOfRangeException("station must be >= value1 station");
            }

            if (station > value2.Station)
            {
                throw new ArgumentOutOfRangeException("station must be <= value2 station");
            }

            var elevationStart = value1.Elevation;
            var elevationDiff = value2.Elevation - value1.Elevation;
            var stationDiff = (station.Metres - value1.Station.Metres) / (value2.Station.Metres - value1.Station.Metres);

            var elevationAtStation = elevationStart + (elevationDiff * stationDiff);

            return new ProfilePoint()
            {
                Elevation = elevationAtStation,
                Station = station

            };
        }

    }

    /// <summary>
    /// profilePoints is assigned only inside the two Create methods; a profile built by a subclass
    /// factory alone has no points.
    /// </summary>
    public class SegmentProfile
    {

        private List<ProfilePoint> profilePoints;

        public static SegmentProfile Create(ISegment segment,
            IDtmService dtmProvider,
            Length profileInterval, CancellationToken token)
        {


            if (segment == null)
            {
                throw new ArgumentNullException();
            }

            if (dtmProvider == null)
            {
                throw new ArgumentNullException();
            }

            SegmentProfile routeProfile = null;

            // With no DTM loaded the result is null, not an empty profile.
            var dtmsAvailable = dtmProvider.Dtms.Any();
            if (dtmsAvailable == false)
            {
                // no DTM values so do nothing
                return routeProfile;
            }




            // The typed profile is made first to carry segment, scale factor and grid length; its
            // points are filled in below.
            if (segment is LineSegment segment1)
            {
                routeProfile = LineSegmentProfile.Create(segment1);
            }
            else if (segment is CircularCurveSegment curveSegment)
            {
                routeProfile = CircularCurveSegmentProfile.Create(curveSegment);
            }
            else if (segment is RaySegment)
            {
                // we are not planning to support this one for profile purposes
                return null;
            }
            else
            {
                throw new ArgumentException($"{segment.GetType().Name} are not supported");
            }


            var pathPoints = new List<ProfilePoint>();
            var alongRoute = Length.FromDistance(0);
            // Samples at 0, interval, 2 × interval and so on while below the segment length, then
            // one more at the exact length: a 25 m segment at 10 m gives 0, 10, 20 and 25 m.
            // Cancellation is checked after each sample and surfaces as
            // OperationCanceledException.
            while (alongRoute < segment.SegmentLength)
            {
                pathPoints.Add(CreateProfilePoint(segment, alongRoute, dtmProvider));
                alongRoute += profileInterval;

                if (token.IsCancellationRequested)
                {
                    token.ThrowIfCancellationRequested();
                }
            }

            // add the last point ensuring it is on the route
            pathPoints.Add(CreateProfilePoint(segment, segment.SegmentLength,
                dtmProvider));


            routeProfile.profilePoints = pathPoints;
            return routeProfile;
        }

        public static SegmentProfile Create(SegmentProfile segmentProfile,
            Length startStation, Length endStation)
        {

            // Returns a profile limited to a station range given in either order; null or invalid
            // input and equal stations are rejected.
            if (segmentProfile == null)
            {
                throw new ArgumentNullException();
            }
            if (!startStation.IsValid)
            {
                throw new ArgumentException("Invalid startStation");
            }

            if (!endStation.IsValid)
            {
                throw new ArgumentException("Invalid endStation");
            }
            if (startStation == endStation)
            {
                throw new ArgumentException("startStation cannot equal endStation");
            }

            // to avoid problems, sort out start and end station
            var startStn = startStation < endStation
                ? startStation
                : endStation;


            var endStn = startStation < endStation
                ? endStation
                : startStation;

            SegmentProfile routeProfile = null;

            // No overlap between the segment's station span and the range gives null.
            if (segmentProfile.Segment.StationAtStart > endStn)
            {
                return routeProfile;
            }

            if (segmentProfile.Segment.StationAtEnd < startStn)
            {
                return routeProfile;
            }

            // A ray here throws, unlike the sampling Create, which returns null for it.
            if (segmentProfile.Segment is LineSegment segment1)
            {
                routeProfile = LineSegmentProfile.Create(segment1);
            }
            else if (segmentProfile.Segment is CircularCurveSegment curveSegment)
            {
                routeProfile = CircularCurveSegmentProfile.Create(curveSegment);
            }
            else
            {
                throw new ArgumentException($"{segmentProfile.Segment.GetType().Name} are not supported");
            }

            var pathPoints = new List<ProfilePoint>();


            if (segmentProfile.Segment.StationAtStart >= startStn && segmentProfile.Segment.StationAtEnd <= endStn)
            {
                // simple case , ALL points inside profile range so inherit them from
                // original profile
                foreach (var point in segmentProfile.ProfilePoints)
                {
                    pathPoints.Add(point);
                }

                routeProfile.profilePoints = pathPoints;

                return routeProfile;
            }

            // now it's more complicated ...

            ProfilePoint? startProfilePoint = null;
            ProfilePoint? endProfilePoint = null;
            // Relies on ascending station order: every point inside the range is kept, the last
            // point before the start is remembered, and the loop stops at the first point past the
            // end.
            foreach (var point in segmentProfile.ProfilePoints)
            {
                if (point.Station >= startStn &&
                    point.Station <= endStn)
                {
                    pathPoints.Add(point);
                    // A sample exactly on the start station makes interpolation unnecessary, so
                    // any earlier candidate is cleared.
                    if (point.Station == startStn)
                    {
                        // we found a point at the start so don't need to lerp
                        startProfilePoint = null;
                    }
                }
                else
                {
                    // we found the last point before start or the
                    // first point after the end so we can lerp one point
                    // we are done
                    if (point.Station < startStn)
                    {
                        startProfilePoint = point;
                    }
                    else
                    {
                        endProfilePoint = point;
                        break;
                    }

                }
            }

            // If no sampled point falls inside the range, the start is interpolated towards the
            // first point after the end.
            if (startProfilePoint != null)
            {
                var firstPoint = pathPoints.Count > 0 ? pathPoints.First() : endProfilePoint.Value;
                var startPoint = ProfilePoint.Lerp(startProfilePoint.Value, firstPoint, startStn);
                // The interpolated start takes its position from the segment at that station, not
                // from the samples.
                startPoint.Projected2D = segmentProfile.Segment.CreatePointOnLine(
                    segmentProfile.Segment.GetDistanceFromStart(startStn),
                    Length.Empty);
                pathPoints.Insert(0, startPoint);
            }

            if (endProfilePoint != null)
            {
                // The end is interpolated between the last kept point and the first point past the
                // range, and positioned on the segment the same way.
                var endPoint = ProfilePoint.Lerp(pathPoints.Last(), endProfilePoint.Value, endStn);
                endPoint.Projected2D = segmentProfile.Segment.CreatePointOnLine(
                    segmentProfile.Segment.GetDistanceFromStart(endStn),
                    Length.Empty);
                pathPoints.Add(endPoint);
            }

            // Points are built in ascending station order; reversing restores the caller's order
            // when start was given above end.
            if (startStation > endStation)
            {
                pathPoints.Reverse();
            }

            routeProfile.profilePoints = pathPoints;

            return routeProfile;
        }

        /// <summary>
        /// Each sample lies on the segment centre line, takes its station from the segment's
        /// station mapping, and stores the elevation as the DTM returns it, without the sign flip
        /// used by RouteStationCalcs.QueryDepth.
        /// </summary>
        private static ProfilePoint CreateProfilePoint(ISegment segment, Length alongLine,
            IDtmService dtmProvider)
        {
            var position = segment.CreatePointOnLine(alongLine, Length.Empty);
            var qe = new DtmQueryElevationBestSource(dtmProvider);
            var elevation = qe.QueryElevation(position);

            return new ProfilePoint()
            {
                Projected2D = position,
                Station = segment.GetStation(alongLine),
                Elevation = elevation
            };
        }


        public ISegment Segment { get; protected set; }



        public double ScaleFactor { get; protected set; }

        public Length HorzGridLength { get; protected set; }

        /// <summary>
        /// Grid length divided by scale factor: 1000.4 m of grid at a factor of 1.0004 is 1000 m.
        /// </summary>
        public Length HorzTrueLength => HorzGridLength / ScaleFactor;

        public IEnumerable<ProfilePoint> ProfilePoints => profilePoints;

    }


    public class LineSegmentProfile : SegmentProfile
    {

        /// <summary>
        /// Takes the scale factor and grid length from the segment and leaves the points unset.
        /// </summary>
        public static LineSegmentProfile Create(LineSegment segment)
        {
            if (segment == null)
            {
                throw new ArgumentNullException();
            }

            return new LineSegmentProfile()
            {
                Segment = segment,
                ScaleFactor = segment.GetLineScaleFactor(),
                HorzGridLength = segment.SegmentLength
            };
        }

        /// <summary>
        /// Cast of Segment; null if Segment is not a LineSegment.
        /// </summary>
        public LineSegment LineSegment => Segment as LineSegment;
    }

    public class CircularCurveSegmentProfile : SegmentProfile
    {

        /// <summary>
        /// Takes the scale factor and grid length from the curve and leaves the points unset.
        /// </summary>
        public static CircularCurveSegmentProfile Create(CircularCurveSegment segment)
        {
            if (segment == null)
            {
                throw new ArgumentNullException();
            }

            return new CircularCurveSegmentProfile()
            {
                Segment = segment,
                ScaleFactor = segment.GetLineScaleFactor(),
                HorzGridLength = segment.SegmentLength
            };
        }

        /// <summary>
        /// Cast of Segment; null if Segment is not a CircularCurveSegment.
        /// </summary>
        public CircularCurveSegment CircularCurveSegment => Segment as CircularCurveSegment;

    }
}
