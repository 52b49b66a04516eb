/*
 * Stores a latitude and longitude reading with an optional CRS code and per-axis sigmas, and
 * reduces groups of readings to one point. GetRollUpAsync runs the chosen statistic in the
 * database over all rows of the query. RollUp merges already rolled-up points in memory with a
 * caller-supplied function over value and count pairs. Both methods treat latitude and longitude
 * as independent values.
 */
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace ElleVo.DataArchive.DataModels
{
    public class Geographic2DObs : BaseObs
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public int? CrsCode { get; set; }

        public double? SigmaLatitude { get; set; }

        public double? SigmaLongitude { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Latitude is written with six decimals and longitude with five, separated by a space.
            return $"{Latitude:0.000000} {Longitude:0.00000}";
        }

        /// <summary>
        /// Min, Max and Average are taken per axis. Min can therefore pair the smallest latitude of
        /// one row with the smallest longitude of another, which gives a bounding-box corner rather
        /// than an observed point.
        /// </summary>
        public static async Task<RollUpObservation<Geographic2DObs>> GetRollUpAsync(IQueryable<Geographic2DObs> query, StatOption outputType)
        {
            IQueryable<Geo2DResult> aggQuery = null;
            if (outputType == StatOption.Average)
            {
                // With no ordering, CrsCode comes from whichever row the database yields first in
                // the single group.
                aggQuery = query
                  .GroupBy(s => 1)
                  .Select(g => new Geo2DResult()
                  {
                      Latitude = g.Average(s => s.Latitude),
                      Longitude = g.Average(s => s.Longitude),
                      CrsCode = g.Select(s => s.CrsCode).FirstOrDefault(),
                      Count = g.Count()
                  });
            }
            else if (outputType == StatOption.Min)
            {
                aggQuery = query
                  .GroupBy(s => 1)
                  .Select(g => new Geo2DResult()
                  {
                      Latitude = g.Min(s => s.Latitude),
                      Longitude = g.Min(s => s.Longitude),
                      CrsCode = g.Select(s => s.CrsCode).FirstOrDefault(),
                      Count = g.Count()
                  });
            }
            else if (outputType == StatOption.Max)
            {
                aggQuery = query
                  .GroupBy(s => 1)
                  .Select(g => new Geo2DResult()
                  {
                      Latitude = g.Max(s => s.Latitude),
                      Longitude = g.Max(s => s.Longitude),
                      CrsCode = g.Select(s => s.CrsCode).FirstOrDefault(),
                      Count = g.Count()
                  });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // Standard deviation is null for a single row and falls back to 0. This branch
                // sets no CrsCode, so the result's CrsCode stays null.
                aggQuery = query
                  .GroupBy(s => 1)
                  .Select(g => new Geo2DResult()
                  {
                      Latitude = DbFunctions.StandardDeviation(g.Select(t => t.Latitude)) ?? 0,
                      Longitude = DbFunctions.StandardDeviation(g.Select(t => t.Longitude)) ?? 0,
                      Count = g.Count()
                  });
            }

            // No rows means no group, so the list is empty and null is returned.
            var res = await aggQuery.ToListAsync();

            if (!res.Any())
            {
                return null;
            }

            var first = res.Any() ? res.First() : null;

            if (first is null)
            {
                return null;
            }

            // Time and data source keep their defaults, and the count is carried in the
            // RollUpObservation.
            return new RollUpObservation<Geographic2DObs>(new Geographic2DObs()
            {
                CrsCode = first.CrsCode,
                Latitude = first.Latitude,
                Longitude = first.Longitude,

            }, outputType, first.Count);
        }

        /// <summary>
        /// The first observation supplies CrsCode, DataSourceId and UtcTime. The sigmas are not
        /// carried into the result.
        /// </summary>
        public static Geographic2DObs RollUp(IEnumerable<RollUpObservation<Geographic2DObs>> typed, Func<IEnumerable<(double Value, int Count)>, double> rollUpMethod)
        {
            var first = typed.FirstOrDefault()?.Obs;
            if (first is null)
            {
                return null;
            }

            // The input is enumerated once per axis. With count weighting, latitudes (50.0, 1) and
            // (52.0, 3) would roll up to 51.5.
            var north = rollUpMethod.Invoke(typed.Select((s) => (s.Obs.Latitude, s.Count)));
            var east = rollUpMethod.Invoke(typed.Select((s) => (s.Obs.Longitude, s.Count)));

            return new Geographic2DObs()
            {
                CrsCode = first.CrsCode,
                DataSourceId = first.DataSourceId,
                Latitude = north,
                Longitude = east,
                UtcTime = first.UtcTime
            };
        }
    }
}
