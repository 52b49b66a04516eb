/*
 * Aggregates speed observations, each held as a single double. GetRollUpAsync has the database
 * reduce a query to one statistic plus the number of rows it covered, wrapped in a
 * RollUpObservation. RollUp folds a set of those roll-ups into a single SpeedObs with a combining
 * function passed in by the caller, keeping the first entry's source and time. Keeping the counts
 * lets that function weight each value.
 */
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace ElleVo.DataArchive.DataModels
{
    public class SpeedObs : BaseObs
   {
        public double Value { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Six fixed decimals under the current culture: 12.25 displays as "12.250000".
            return $"{Value:0.000000}";
        }


        public static async Task<RollUpObservation<SpeedObs>> GetRollUpAsync(IQueryable<SpeedObs> query, StatOption outputType)
        {
            // A constant group key puts all rows into one group, so the statistic and count are
            // computed server-side as a single row.
            IQueryable<QueryDoubleValue> queryObject = null;
            if (outputType == StatOption.Average)
            {
                queryObject = query.GroupBy(s => 1)
                .Select(g =>
                    new QueryDoubleValue()
                    {
                        Value = g.Average(s => s.Value),
                        Count = g.Count()
                    });
            }
            if (outputType == StatOption.Min)
            {
                queryObject = query.GroupBy(s => 1).Select(g =>
                    new QueryDoubleValue()
                    {
                        Value = g.Min(s => s.Value),
                        Count = g.Count()
                    });
            }
            if (outputType == StatOption.Max)
            {
                queryObject = query.GroupBy(s => 1).Select(g =>
                    new QueryDoubleValue()
                    {
                        Value = g.Max(s => s.Value),
                        Count = g.Count()
                    });
            }
            if (outputType == StatOption.StandardDeviation)
            {
                // The coalesce is needed because DbFunctions.StandardDeviation returns a nullable
                // double, which is null when only one row matches.
                queryObject = query.GroupBy(s => 1).Select(g =>
                    new QueryDoubleValue()
                    {
                        Value = DbFunctions.StandardDeviation(g.Select(s => s.Value)) ?? 0,
                        Count = g.Count()
                    });
            }

            var result = await queryObject.ToListAsync();
            // GroupBy over an empty query yields zero groups, so null here means nothing matched,
            // not a count of zero.
            if (!result.Any())
            {
                return null;
            }
            var item = result.First();
            // The summary holds just the value; DataSourceId and UtcTime are left unset.
            var obs = new SpeedObs()
            {
                Value = item.Value
            };
            return new RollUpObservation<SpeedObs>(obs, outputType, item.Count);
        }

        internal static BaseObs RollUp(IEnumerable<RollUpObservation<SpeedObs>> typed, Func<IEnumerable<(double val, int ct)>, double> roll)
        {
            // Null when the sequence is empty. The sequence is walked again below, so a lazily
            // built one runs twice.
            var first = typed.FirstOrDefault()?.Obs;
            if (first == null)
            {
                return null;
            }

            // Pairs each value with its row count. For a count-weighted mean roll, speeds 1.0 over
            // 2 rows and 4.0 over 1 row combine to (2 + 4) / 3 = 2.0.
            var val = roll(typed.Select(s =>
            {
                return (s.Obs.Value, s.Count);
            }));


            return new SpeedObs
            {
                DataSourceId = first.DataSourceId,

                Value = val,
                UtcTime = first.UtcTime
            };
        }
    }
}
