/*
 * Holds a single conductivity value and builds aggregated versions of it in two stages.
 * GetRollUpAsync reduces a query to one database-side statistic plus the number of rows it
 * covered. RollUp then merges several of those counted results through a caller-supplied function.
 * Only RollUp sets DataSourceId and UtcTime, which it copies from its first input.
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
    public class ConductivityObs : BaseObs
    {
        public double Value { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Always prints six decimals, so 1.5 shows as 1.500000.
            return $"{Value:0.000000}";
        }

        /// <summary>
        /// Grouping on the constant 1 puts every row into one group, so each branch sends a single
        /// aggregate query and gets back at most one row. An empty query produces no group at all.
        /// </summary>
        public static async Task<RollUpObservation<ConductivityObs>> GetRollUpAsync(IQueryable<ConductivityObs> query, StatOption outputType)
        {
            List<QueryDoubleValue> result = null;

            if (outputType == StatOption.Average)
            {
                result = await query
                    .GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = g.Average(s => s.Value),
                        Count = g.Count()
                    })
                    .ToListAsync();
            }
            else if (outputType == StatOption.Min)
            {
                result = await query
                    .GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                       Value = g.Min(s => s.Value),
                        Count = g.Count(),
                    })
                    .ToListAsync();
            }
            else if (outputType == StatOption.Max)
            {
                result = await query
                    .GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = g.Max(s => s.Value),
                        Count = g.Count()
                    })
                    .ToListAsync();
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // DbFunctions.StandardDeviation gives null for a single row, so a null result is
                // taken as zero spread for the Value field.
                result = await query
                    .GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = DbFunctions.StandardDeviation(g.Select(s => s.Value)) ?? 0.0,
                        Count = g.Count(),
                    })
                    .ToListAsync();
            }

            // An empty source gives an empty list, and no roll-up object is created.
            if (!result.Any())
            {
                return null;
            }

            var first = result.First();
            // Only Value is filled here, so the source id and time keep their defaults.
            var obs = new ConductivityObs()
            {
                Value = first.Value
            };

            // The row count stays with the statistic so that RollUp can pass it to the roll
            // function together with the value.
            return new RollUpObservation<ConductivityObs>(obs, outputType, first.Count);
        }

        /// <summary>
        /// Gives each (Value, Count) pair to roll and stores the single number it returns as the
        /// new Value. Returns null for empty input, and takes the source id and time from the first
        /// entry.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<ConductivityObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            var first = typed.FirstOrDefault()?.Obs;

            if (first == null)
            {
                return null;
            }

            var x = roll(typed.Select(s => (s.Obs.Value, s.Count)));

            var obs = new ConductivityObs()
            {
                DataSourceId = first.DataSourceId,
                Value = x,
                UtcTime = first.UtcTime
            };

            return obs;
        }
    }
}
