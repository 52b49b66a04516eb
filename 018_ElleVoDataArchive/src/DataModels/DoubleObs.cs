/*
 * Summarises stored scalar double observations. GetRollUpAsync has the database compute one
 * statistic and a row count over a query and wraps them in a RollUpObservation. RollUp then merges
 * several of those roll-ups into one DoubleObs through a combining function supplied by the
 * caller, taking source and time from the first entry. The row count travels with each value so
 * the combining function can weight by it.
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

    public class DoubleObs : BaseObs
    {
        public double Value { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // The value is written with six fixed decimals under the current culture, so 1.5 shows
            // as "1.500000", or "1,500000" where the culture uses a comma.
            return $"{Value:0.000000}";
        }

        public static async Task<RollUpObservation<DoubleObs>> GetRollUpAsync(IQueryable<DoubleObs> query, StatOption outputType)
        {
            // Grouping every row under the constant key 1 forms a single group, so the aggregate
            // and the count run in the database and return at most one row.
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
                // The coalesce to zero is needed because DbFunctions.StandardDeviation returns a
                // nullable double, which is null when only one row matches.
                queryObject = query.GroupBy(s => 1).Select(g =>
                    new QueryDoubleValue()
                    {
                        Value = DbFunctions.StandardDeviation(g.Select(s => s.Value)) ?? 0,
                        Count = g.Count()
                    });
            }

            var result = await queryObject.ToListAsync();
            // An empty query produces no group rather than a group with count zero, so no matching
            // rows gives a null roll-up.
            if (!result.Any())
            {
                return null;
            }
            var item = result.First();
            // Only the value is set here; DataSourceId and UtcTime keep their defaults.
            var obs = new DoubleObs()
            {
                Value = item.Value
            };
            return new RollUpObservation<DoubleObs>(obs, outputType, item.Count);
        }

        internal static BaseObs RollUp(IEnumerable<RollUpObservation<DoubleObs>> typed, Func<IEnumerable<(double val, int ct)>, double> roll)
        {
            // An empty sequence gives null here. The sequence is enumerated again below, so a lazy
            // one is evaluated twice.
            var first = typed.FirstOrDefault()?.Obs;
            if (first == null)
            {
                return null;
            }

            // Each entry passes its value together with its row count. For a roll that takes a
            // count-weighted mean, (2.0, 3) and (4.0, 1) give (6 + 4) / 4 = 2.5.
            var val = roll(typed.Select(s =>
            {
                return (s.Obs.Value, s.Count);
            }));


            return new DoubleObs
            {
                DataSourceId = first.DataSourceId,

                Value = val,
                UtcTime = first.UtcTime
            };
        }
    }
}
