/*
 * Holds a single numeric value, displays it with default formatting and builds aggregate
 * statistics from a query of these records. GetRollUpAsync turns the whole query into one value
 * and a row count in a single database query. RollUp merges several results into one observation
 * with a caller-supplied function and keeps the first entry's data source and time.
 */
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ElleVo.DataArchive.DataModels
{
    public class TimeSpanObs : BaseObs
    {
        public double Value { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        /// <summary>
        /// Uses the current culture's default double formatting, so the number of decimals is not
        /// fixed at six as it is in the other observation types.
        /// </summary>
        public override string GetDisplayText()
        {
            return Value.ToString();
        }

        public static async Task<RollUpObservation<TimeSpanObs>> GetRollUpAsync(IQueryable<TimeSpanObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> queryRollUp = null;
            if (outputType == StatOption.Average)
            {
                // Grouping on the constant 1 puts all rows in one group. An empty query yields no
                // group and so no result row.
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryDoubleValue
                               {
                                   Value = g.Average(s => s.Value),
                                   Count = g.Count()
                               });
            }
            else if (outputType == StatOption.Min)
            {
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryDoubleValue
                               {
                                   Value = g.Min(s => s.Value),
                                   Count = g.Count()
                               });
            }
            else if (outputType == StatOption.Max)
            {
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryDoubleValue
                               {
                                   Value = g.Max(s => s.Value),
                                   Count = g.Count()
                               });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // A null standard deviation becomes 0 so it fits the non-nullable Value.
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryDoubleValue
                               {
                                   Value = DbFunctions.StandardDeviation(g.Select(s => s.Value)) ?? 0,
                                   Count = g.Count()
                               });
            }

            var first = await queryRollUp.ToListAsync();

            // When there are no rows the method returns null instead of a zero-count roll-up.
            if (!first.Any())
            {
                return null;
            }

            var computed = first.First();

            return new RollUpObservation<TimeSpanObs>(
                new TimeSpanObs()
                {
                    Value = computed.Value,
                },
                outputType,
                computed.Count);
        }

        /// <summary>
        /// roll receives one (value, count) pair per entry. For example, a plain sum over (2.5, 4)
        /// and (1.5, 6) would give 4.0, whatever the counts. Null is returned for an empty input.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<TimeSpanObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            var first = typed.FirstOrDefault()?.Obs;
            if (first == null)
            {
                return null;
            }

            var Value = roll(typed.Select(s => (s.Obs.Value, s.Count)));

            var d = new TimeSpanObs()
            {
                DataSourceId = first.DataSourceId,
                Value = Value,
                UtcTime = first.UtcTime
            };

            return d;
        }
    }
}
