/*
 * Turns a distance from a start station into a target station, position and depth on a route, and
 * reads depth from the DTM provider registered in the Caliburn.Micro container. A known end
 * position bypasses the distance calculation. Otherwise the distance is converted to grid length
 * using the line scale factor between start and target, optionally after reducing a spatial
 * distance to horizontal. The resulting station is then located on the route centre line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.DTM;

namespace ElleVo.NavViewCore.Routes
{
    public static class RouteStationCalcs
    {

        public static GridStationResult GetGridStationAtTarget(IList<ISegment> routeSegments, RouteTracker routeTracker,
            Length startStation, Length distanceToTarget, Length startDepth, Length geoidSep,
            bool useAverageDepth, TrueLengthMethod typeOfLength,
            Geographic2D knownEndPosition, RouteProfile routeProfile, bool forward, Length endDepth)
        {
            // A known end position is projected onto the route and its depth is read from the DTM;
            // the station is Length.Invalid when the tracker returns null.
            if (knownEndPosition != null)
            {
                var geo = knownEndPosition;
                var pro2d = geo.ToProjected2D();
                var rst = routeTracker.ProjectToRoute(pro2d);
                var dpt = QueryDepth(pro2d);

                return new GridStationResult()
                {
                    Position = pro2d, Depth = dpt, Station = rst is null ? Length.Invalid : rst.Station
                };
            }

            // First estimate using the uncorrected distance; it only locates the two positions for
            // the scale factor and is replaced below.
            var targetStation = forward
                ? startStation + distanceToTarget : startStation - distanceToTarget;

            var startPosition = routeSegments.StationToPointOnRoute(startStation, Length.FromDistance(0));
            var targetPosition = routeSegments.StationToPointOnRoute(targetStation, Length.FromDistance(0));
            // The reported depth for a computed target is the supplied end depth, not a DTM query.
            var nomDepth = endDepth;

            var scaleFactor = Geodesy.Instance.Working.LineScaleFactor(startPosition, targetPosition);
            // The distance is treated as true length, converted to grid with the scale factor,
            // then added or subtracted according to direction.
            if (typeOfLength == TrueLengthMethod.Ellipsoidal)
            {
                var trueLength = startStation;
                var targetGridDistance = distanceToTarget.ToGrid(scaleFactor);
                targetStation = trueLength + targetGridDistance.Multiply(forward ? 1 : -1);

                targetPosition = routeSegments.StationToPointOnRoute(targetStation, Length.FromDistance(0));

                return new GridStationResult()
                {
                    Station = targetStation, Depth = nomDepth, Position = targetPosition
                };
            }

            if (typeOfLength == TrueLengthMethod.Spatial)
            {
                var startGeographic = startPosition.ToGeographic2D();
                var endGeographic = targetPosition.ToGeographic2D();



                // Depth signs are flipped for the terrain distance call; with useAverageDepth both
                // ends use the mean of start and end depth.
                var averageDepth = Length.FromMetres((startDepth.Metres + endDepth.Metres) / 2.0);

                var trueDistance = Geodesy.Instance.Working.TerrainDistance(
                    startGeographic,
                    useAverageDepth ? averageDepth.Inverse() : startDepth.Inverse(),
                    geoidSep,
                    endGeographic,
                    useAverageDepth ? averageDepth.Inverse() : endDepth.Inverse(),
                    geoidSep,
                    distanceToTarget,
                    useAverageDepth);

                // Ratio of terrain distance to input distance; dividing by it reduces the input to
                // horizontal. For example, 100 m with a terrain distance of 101 m gives 1.01 and
                // about 99.01 m, before conversion to grid.
                var difference = trueDistance.Metres / distanceToTarget.Metres;

                var distanceCorrectedToHorizontal = distanceToTarget.Divide(difference);

                var trueLength = startStation;
                var targetGridDistance = distanceCorrectedToHorizontal.ToGrid(scaleFactor);
                targetStation = trueLength + targetGridDistance.Multiply(forward ? 1 : -1);

                targetPosition = routeSegments.StationToPointOnRoute(targetStation, Length.FromDistance(0));

                return new GridStationResult()
                {
                    Station = targetStation, Depth = nomDepth, Position = targetPosition
                };
            }

            // Any other length method is rejected.
            throw new ArgumentOutOfRangeException(nameof(typeOfLength));
        }

        public static Length QueryDepth(Projected2D position)
        {
            // An invalid position returns Length.Invalid without querying. A null provider or any
            // exception during the query also ends in Length.Invalid, and the exception is only
            // traced.
            if (position.IsInvalid)
            {
                return Length.Invalid;
            }

            try
            {
                var dtmProvider = IoC.Get<IQueryableDtmProvider>();
                if (dtmProvider != null)
                {
                    var queryElevation = new DtmQueryElevationBestSource(dtmProvider);

                    var depth = queryElevation.QueryElevation(position);
                    return depth.Inverse(); // DTM is +ve down
                }
            }
            catch (Exception e) 
            {
                Trace.WriteLine(e.GetBaseException().Message);
            }

            return Length.Invalid;
        }

    }
}
