using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Tides;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Surface.Tides.Models
{
    public partial class TideService
    {
        /// <summary>
        /// Interpolates the tide at the query location from the used stations of the given type:
        /// the nearest one inside the radius, or a blend of all inside the radius (radial basis
        /// functions scaled by the radius, or Shephard's inverse distance weighting with power).
        /// Throws when no station fits the search criteria.
        /// </summary>
        public Length GetTide(DateTime time, TimeSearchMethod timeInterpMethod, Geographic2D queryLocation, GeographicInterpolationMethod geographicInterpMethod, TideStationType searchType, Length searchRadius, int power = 0)
        {
            using (ITideDataService tideDataService = TideDataService.CreateTideDataService())
            {
                var stations = tideDataService.GetTideStations()
                                              .Where(s => s.IsUsed && s.StationType == searchType)
                                              .ToList();

                if (geographicInterpMethod == GeographicInterpolationMethod.UseNearest)
                {
                    return TideInterpolation.GetTideFromNearestStation(time, timeInterpMethod, queryLocation, searchRadius, stations, tideDataService);
                }

                // The tide of each station inside the radius at the time asked for; stations
                // without a tide at that time take no part.
                var stationTides = new List<Tuple<TideStation, double>>();
                foreach (var station in stations)
                {
                    if (Range(queryLocation, station.Geographic2D) > searchRadius)
                        continue;

                    var records = tideDataService.GetTideRecords(station.TideStationId, DateTime.MinValue, DateTime.MaxValue);
                    var tide = station.FindTide(time, records, timeInterpMethod);
                    if (tide.IsValid)
                        stationTides.Add(Tuple.Create(station, tide.Metres));
                }

                if (stationTides.Count == 0)
                    throw new Exception("No tide stations fit the search criteria");

                Base2DInterpolator<Tuple<TideStation, double>> interpolator;
                if (geographicInterpMethod == GeographicInterpolationMethod.Shephard)
                {
                    interpolator = new ShephardInterpolator<Tuple<TideStation, double>>(
                        t => t.Item2, t => t.Item1.Geographic2D, Range, stationTides, searchRadius, power);
                }
                else
                {
                    interpolator = new InterpolateRbf<Tuple<TideStation, double>>(
                        t => t.Item2, t => t.Item1.Geographic2D, Range, stationTides,
                        TideInterpMethodToBasisMethod(geographicInterpMethod), searchRadius, true);
                }

                return Length.FromMetres(interpolator.Interpolate(queryLocation));
            }
        }

        /// <summary>
        /// The used station of the searched type strictly inside the radius that is closest to the
        /// location; null when none is.
        /// </summary>
        public TideStation ClosestStation(TideStationSearch searchType, Geographic2D geographic2D, Length searchRadius, GeographicInterpolationMethod geographicInterp)
        {
            var stationType = searchType == TideStationSearch.Observed ? TideStationType.Observed : TideStationType.Predicted;

            using (ITideDataService tideDataService = TideDataService.CreateTideDataService())
            {
                TideStation nearestStation = null;
                Length nearestDistance = Length.PositiveInfinity;

                foreach (var station in tideDataService.GetTideStations().Where(s => s.IsUsed && s.StationType == stationType))
                {
                    var distance = Range(geographic2D, station.Geographic2D);
                    if (distance < searchRadius && distance < nearestDistance)
                    {
                        nearestDistance = distance;
                        nearestStation = station;
                    }
                }

                return nearestStation;
            }
        }

        private static Length Range(Geographic2D from, Geographic2D to)
        {
            return Geodesy.Instance.Working.Inverse(from, to).Range;
        }
    }
}
