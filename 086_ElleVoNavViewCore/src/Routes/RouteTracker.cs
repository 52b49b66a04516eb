/*
 * Tracks a position along an ordered list of segments and keeps the matched segment's index in
 * CurrentIndex between calls. When no segment is held, or the position drifts too far from it,
 * FullSearch projects onto every segment and picks the closest fit. Otherwise
 * ProjectToRouteInternal checks only the held segment and its two neighbours, and may step the
 * index by one. ProjectToRoute wraps that result with distances from the route start and to the
 * route end. It also attaches this tracker, which the result's lazy true and scaled views need.
 * Reset clears the held index.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore.Routes
{
    public class RouteTracker : IRouteTracker
    {
        /// <summary>
        /// Computed on the first read of RouteLength; segments of infinite length are left out of
        /// the sum.
        /// </summary>
        private readonly Lazy<Length> lazyRouteLength;
        private Length absoluteMaximumOffSegmentDistance;
        private Length minAbsoluteMaximumOffSegmentDistance = Length.FromMetres(3);

        public RouteTracker(IList<ISegment> segments)
        {
            // A null or empty list is rejected here; a list without any LineSegment makes First()
            // below throw InvalidOperationException.
            if (segments == null || segments.Count == 0)
            {
                throw new ArgumentNullException();
            }

            Segments = segments;
            {
                LineSegment firstSegment = segments.OfType<LineSegment>().First();
                LineSegment lastSegment = segments.OfType<LineSegment>().Last();
                // Route limits come only from the first and last LineSegment. The true and scaled
                // variants fall back to Length.Invalid when that segment lacks such station data.
                StationAtStartOfRoute = firstSegment.StationAtStart;
                StationAtEndOfRoute = lastSegment.StationAtEnd;
                StationAtStartOfRouteTrue = firstSegment.TrueStationData?.StationAtStart ?? Length.Invalid;
                StationAtEndOfRouteTrue = lastSegment.TrueStationData?.StationAtEnd ?? Length.Invalid;
                StationAtStartOfRouteScaled = firstSegment.ScaledStationData?.StationAtStart ?? Length.Invalid;
                StationAtEndOfRouteScaled = lastSegment.ScaledStationData?.StationAtEnd ?? Length.Invalid;
                // Stations may decrease along the route; IsForward decides the sign of every
                // from-start and to-end distance.
                IsForward = StationAtEndOfRoute > StationAtStartOfRoute;
                lazyRouteLength = new Lazy<Length>(() => Length.FromProjected2D(segments.Where(s => s.SegmentLength != Length.PositiveInfinity).Sum(a => a.SegmentLength.Projected2DValue)));
                // Set through the property, so the 100 m default is clamped like any later value.
                AbsoluteMaximumOffSegmentDistance = Length.FromMetres(100);
                // -1 means no segment is held, so the first ProjectToRoute runs FullSearch.
                CurrentIndex = -1;
            }
        }



        public IList<ISegment> Segments { get; }

        public Length AbsoluteMaximumOffSegmentDistance
        {
            get => absoluteMaximumOffSegmentDistance;
            set
            {
                if (absoluteMaximumOffSegmentDistance != value)
                {
                    // Values below 3 m are raised, so setting 1 m stores 3 m; there is no upper
                    // bound.
                    absoluteMaximumOffSegmentDistance = value.Clamp(minAbsoluteMaximumOffSegmentDistance.Absolute(), Length.PositiveInfinity);
                }
            }
        }

        public Length RouteLength => lazyRouteLength.Value;

        public Length StationAtStartOfRoute { get; }

        public Length StationAtEndOfRoute { get; }

        public Length StationAtStartOfRouteTrue { get; }

        public Length StationAtEndOfRouteTrue { get; }

        public Length StationAtStartOfRouteScaled { get; }

        public Length StationAtEndOfRouteScaled { get; }

        public bool IsForward { get; }

        /// <summary>
        /// Index into Segments of the last matched segment, or -1; the public setter also lets
        /// callers choose where incremental tracking starts.
        /// </summary>
        public int CurrentIndex { get; set; }

        private SegmentTrackingData FullSearch(Projected2D testPosition)
        {
            // With a single segment it is chosen without any perpendicular or distance test, and
            // no next-segment data is attached.
            if (Segments.Count == 1)
            {
                CurrentIndex = 0;
                return Segments[0].ProjectToSegment(testPosition);
            }

            // Every segment is projected here, so the cost grows with the route; the neighbour
            // checks in ProjectToRouteInternal avoid this while the held segment still fits.
            SegmentTrackingData[] trackingDatas = new SegmentTrackingData[Segments.Count];
            for (int i = 0; i < Segments.Count; i++)
            {
                trackingDatas[i] = Segments[i].ProjectToSegment(testPosition);
            }

            var candidates = new List<Tuple<int, Length, SegmentTrackingData>>();
            SegmentTrackingData prev = null;

            for (int i = 0; i < trackingDatas.Length; i++)
            {
                SegmentTrackingData current = trackingDatas[i];

                // A position within a segment's span becomes a candidate, ranked by its
                // off-segment distance.
                if (current.IsPerpendicularToSegment)
                {
                    candidates.Add(Tuple.Create(i, current.OffSegmentDistance, current));
                }
                else if (prev?.Segment is LineSegment && current.Segment is LineSegment)
                {
                    // Here neither of two consecutive line segments is perpendicular, and
                    // DistanceFromPerpendicular is positive on the previous and negative on the
                    // current. The code treats this as the position lying at the joint between
                    // them. The one with the smaller absolute DistanceFromPerpendicular is kept,
                    // ranked by the straight distance to the current segment's start point.
                    if (!prev.IsPerpendicularToSegment && prev.DistanceFromPerpendicular > Length.Empty && current.DistanceFromPerpendicular < Length.Empty)
                    {
                        Length offSegmentDistance = ((LineSegment)current.Segment).Start.DistanceTo(testPosition);

                        if (current.DistanceFromPerpendicular.Absolute() < prev.DistanceFromPerpendicular.Absolute())
                        {
                            candidates.Add(Tuple.Create(i, offSegmentDistance, current));
                        }
                        else
                        {
                            candidates.Add(Tuple.Create(i - 1, offSegmentDistance, prev));
                        }
                    }
                }

                // prev advances past every segment, including non-line ones, so a joint is only
                // tested between direct neighbours.
                prev = current;
            }

            if (candidates.Count == 0)
            {
                // No candidate: the tracker stays unlocated, so the next call searches the whole
                // route again.
                CurrentIndex = -1;
                return null;
            }

            // Candidate distances are all plain lengths, so ordering compares them on the same
            // scale.
            var final = candidates.OrderBy(i => i.Item2.Absolute()).First();
            // OrderBy is stable, so equal distances keep the lowest segment index.
            CurrentIndex = final.Item1;

            SegmentTrackingData next = null;
            int nextIndex = CurrentIndex + 1;
            if (nextIndex < trackingDatas.Length)
            {
                next = trackingDatas[nextIndex];
            }

            // The following segment's projection is attached with this tracker, so the result's
            // NextForwardAzimuth can be filled from it.
            return final.Item3.WithNextSegmentTrackingData(next?.WithRouteTracker(this));
        }

        private SegmentTrackingData ProjectToRouteInternal(Projected2D testPosition)
        {
            if (CurrentIndex == -1)
            {
                return FullSearch(testPosition);
            }

            SegmentTrackingData current = Segments[CurrentIndex].ProjectToSegment(testPosition);
            // Too far from the held segment: neighbours are not tried and the whole route is
            // searched.
            if (current.OffSegmentDistance.Absolute() > AbsoluteMaximumOffSegmentDistance)
            {
                return FullSearch(testPosition);
            }

            // Only the held segment and its neighbours are projected, so following the route costs
            // at most three projections per call.
            SegmentTrackingData prev = CurrentIndex > 0 ? Segments[CurrentIndex - 1].ProjectToSegment(testPosition) : null;
            SegmentTrackingData next = CurrentIndex < Segments.Count - 1 ? Segments[CurrentIndex + 1].ProjectToSegment(testPosition) : null;

            SegmentTrackingData final = current;

            // Step back when the previous segment is nearer its perpendicular and either holds the
            // position within the limit or shows the joint sign change with the current one. The
            // returned result carries no next-segment data.
            if (prev != null && Math.Abs(prev.DistanceFromPerpendicular.Projected2DValue) < Math.Abs(final.DistanceFromPerpendicular.Projected2DValue))
            {
                if (prev.IsPerpendicularToSegment && prev.OffSegmentDistance.Absolute() <= AbsoluteMaximumOffSegmentDistance
                    || prev.DistanceFromPerpendicular > Length.Empty && current.DistanceFromPerpendicular < Length.Empty)
                {
                    final = prev;
                    CurrentIndex--;
                    return final;
                }
            }

            // The mirror test forward: a next segment that is nearer its perpendicular and holds
            // the position within the limit moves CurrentIndex up by one.
            if (next != null && Math.Abs(next.DistanceFromPerpendicular.Projected2DValue) < Math.Abs(final.DistanceFromPerpendicular.Projected2DValue))
            {
                if (next.IsPerpendicularToSegment && next.OffSegmentDistance.Absolute() <= AbsoluteMaximumOffSegmentDistance
                    || next.DistanceFromPerpendicular < Length.Empty && current.DistanceFromPerpendicular > Length.Empty)
                {
                    final = next;
                    CurrentIndex++;
                    return final;
                }
            }

            // No neighbour was better, so the current segment is kept if it holds the position
            // within the limit or shows the joint sign change against either neighbour.
            if (current.IsPerpendicularToSegment)
            {
                if (current.OffSegmentDistance.Absolute() <= AbsoluteMaximumOffSegmentDistance)
                {
                    return current.WithNextSegmentTrackingData(next?.WithRouteTracker(this));
                }
            }

            if (prev != null && prev.DistanceFromPerpendicular > Length.Empty && current.DistanceFromPerpendicular < Length.Empty)
            {
                return current.WithNextSegmentTrackingData(next?.WithRouteTracker(this));
            }

            if (next != null && next.DistanceFromPerpendicular < Length.Empty && current.DistanceFromPerpendicular > Length.Empty)
            {
                return current.WithNextSegmentTrackingData(next?.WithRouteTracker(this));
            }

            // Neither the held segment nor its neighbours fit, so every segment is tried.
            return FullSearch(testPosition);
        }

        public void Reset()
        {
            // Forces the next ProjectToRoute into a full search.
            CurrentIndex = -1;
        }

        public SegmentTrackingData ProjectToRoute(Projected2D testPosition)
        {
            SegmentTrackingData final = ProjectToRouteInternal(testPosition);
            if (final != null)
            {
                // Skipped when no segment matched; the method then returns null.
                final.RouteDistanceFromStartOfRoute = GetRouteDistanceFromStart(final.Station);
                final.RouteDistanceToEndOfRoute = GetRouteDistanceToEnd(final.Station);
            }

            return final?.WithRouteTracker(this);
        }

        public SegmentTrackingData ProjectToSegment(Projected2D testPosition, ISegment segment)
        {
            // Projects onto a caller-chosen segment and leaves CurrentIndex unchanged.
            SegmentTrackingData final = segment.ProjectToSegment(testPosition);
            if (final != null)
            {
                final.RouteDistanceFromStartOfRoute = GetRouteDistanceFromStart(final.Station);
                final.RouteDistanceToEndOfRoute = GetRouteDistanceToEnd(final.Station);
            }

            return final?.WithRouteTracker(this);
        }

        public Length GetRouteDistanceToEnd(Length station)
        {
            // Forward: start 1000, end 3000, station 1500 gives 1500 to the end and 500 from the
            // start. Reverse: start 3000, end 1000, station 2500 gives the same two values.
            // Stations beyond either end give negative values.
            if (IsForward)
            {
                return StationAtEndOfRoute - station;
            }
            else
            {
                return station - StationAtEndOfRoute;
            }
        }

        public Length GetRouteDistanceFromStart(Length station)
        {
            if (IsForward)
            {
                return station - StationAtStartOfRoute;
            }
            else
            {

                return StationAtStartOfRoute - station;
            }
        }

        public Projected2D StationToPointOnRoute(Length station, Length offline)
        {
            return RouteHelpers.StationToPointOnRoute(Segments, station, offline);
        }

        public Geographic2D StationToPointOnRouteTrue(Length trueStation, Length offline, LinePath linePath)
        {
            return RouteHelpers.StationToPointOnRouteTrue(Segments, trueStation, offline, linePath);
        }
    }
}
