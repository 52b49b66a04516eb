/*
 * Stores one elevation reading with its CRS code and optional sigma, and reduces sets of readings
 * to one summary value. GetRollUpAsync has the database compute a statistic over a query and wraps
 * the result with its row count in a RollUpObservation. RollUp then merges such rolled-up
 * observations in memory, using a caller-supplied function over value and count pairs.
 */
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace ElleVo.DataArchive.DataModels
{
    public class ElevationObs : BaseObs
    {
        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // The value always shows six decimal places, so 12.5 is shown as 12.500000.
            return $"{Elevation:0.000000}";
        }

        public static Expression<Func<ElevationObs, double>> GetExpression(string field)
        {
            // The selector reads Elevation whatever field name is passed in.
            return (s) => s.Elevation;
        }

        public double Elevation { get; set; }

        public int CrsCode { get; set; }

        public double? SigmaElevation { get; set; }

        /// <summary>
        /// The first input observation supplies CrsCode, DataSourceId and UtcTime. Only Elevation
        /// is combined, and SigmaElevation is not carried into the result.
        /// </summary>
        internal static ElevationObs RollUp(IEnumerable<RollUpObservation<ElevationObs>> input, Func<IEnumerable<(double Value, int Count)>, double> roll)
        {
            var first = input.FirstOrDefault()?.Obs;
            // Empty input gives null instead of an observation.
            if (first is null)
            {
                return null;
            }

            // Each pair is an elevation with the number of rows behind it. A roll that weights by
            // count would turn (10.0, 2) and (20.0, 6) into 17.5.
            var stat = roll.Invoke(input.Select((s) => (s.Obs.Elevation, s.Count)));

            return new ElevationObs()
            {
                CrsCode = first.CrsCode,
                DataSourceId = first.DataSourceId,
                Elevation = stat,
                UtcTime = first.UtcTime,
            };
        }

        /// <summary>
        /// Grouping on a constant puts every row into one group. The database then computes the
        /// chosen aggregate and the row count in a single query that yields at most one row.
        /// </summary>
        internal static async Task<RollUpObservation<ElevationObs>> GetRollUpAsync(IQueryable<ElevationObs> query, StatOption outputType)
        {
            IQueryable<ElevationResult> aggQuery = null;
            if (outputType == StatOption.Average)
            {
                aggQuery = query
                  .GroupBy(s => 1)
                  .Select(g => new ElevationResult()
                  {
                      Value = g.Average(s => s.Elevation),
                      Count = g.Count()
                  });
            }
            else if (outputType == StatOption.Min)
            {
                aggQuery = query
                  .GroupBy(s => 1)
                  .Select(g => new ElevationResult()
                  {
                      Value = g.Min(s => s.Elevation),
                      Count = g.Count()
                  });
            }
            else if (outputType == StatOption.Max)
            {
                aggQuery = query
                  .GroupBy(s => 1)
                  .Select(g => new ElevationResult()
                  {
                      Value = g.Max(s => s.Elevation),
                      Count = g.Count()
                  });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // StandardDeviation gives a nullable value, which is null for a single row, so it falls back to zero.
                aggQuery = query
                  .GroupBy(s => 1)
                  .Select(g => new ElevationResult()
                  {
                      Value = DbFunctions.StandardDeviation(g.Select(t => t.Elevation)) ?? 0.0,
                      Count = g.Count()
                  });
            }

            // An empty query forms no group, so the list is empty and the method returns null.
            var res = await aggQuery.ToListAsync();
           
            if (!res.Any())
            {
                return null;
            }

            var value = res.Any() ? res.First() : null;

            if(value is null)
            {
                return null;
            }

            // Only Elevation is set, so time, source and CRS keep their defaults. The row count
            // travels in the RollUpObservation.
            return new RollUpObservation<ElevationObs>(new ElevationObs()
            {
                Elevation = value.Value

            }, outputType, value.Count);
        }

        /// <summary>
        /// This is a plain projection class, because LINQ to Entities cannot construct a mapped
        /// entity type such as ElevationObs inside a query.
        /// </summary>
        private class ElevationResult
        {
            public double Value { get; set; }

            public int Count { get; set; }
        }
    }

    /// <summary>
    /// Projection shape holding several double aggregates, a nullable standard deviation and a row
    /// count.
    /// </summary>
    class QueryDoubleValue
    {
        public double Value { get; set; }

        public double Value1 { get; set; }

        public double Value2 { get; set; }
        public double Value3 { get; set; }
        public double? StdDev { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// The projection target for nullable columns: an aggregate over only null values stays null.
    /// </summary>
    class QueryNullableDoubleValue
    {
        public double? Value { get; set; }
        public double? Value1 { get; set; }
        public double? Value2 { get; set; }
        public int Count { get; set; }
    }
}
