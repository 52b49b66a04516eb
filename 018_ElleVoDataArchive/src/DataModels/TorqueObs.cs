/*
 * Holds a torque reading with its sigma and aggregates only the torque. GetRollUpAsync reduces a
 * query to one database-side statistic plus the row count. RollUp merges counted results through a
 * caller-supplied function. SigmaTorque is left at its default in both paths.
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
    public class TorqueObs : BaseObs
    {
        public double Torque { get; set; }

        public double SigmaTorque { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Prints Torque then SigmaTorque, each with six decimals.
            return $"{Torque:0.000000} {SigmaTorque:0.000000}";
        }

        public static async Task<RollUpObservation<TorqueObs>> GetRollUpAsync(IQueryable<TorqueObs> query, StatOption outputType)
        {
            List<QueryDoubleValue> result = null;

            if (outputType == StatOption.Average)
            {
                // The Average branch also asks for the standard deviation of Torque in the same
                // grouped query and stores it in StdDev. The code below reads only Value and Count
                // from the result.
                result = await query
                    .GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        StdDev = DbFunctions.StandardDeviation(g.Select(s => s.Torque)),
                        Value = g.Average(s => s.Torque),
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
                        Value = g.Min(s => s.Torque),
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
                        Value = g.Max(s => s.Torque),
                        Count = g.Count()
                    })
                    .ToListAsync();
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // A null standard deviation, as for a single row, is read as zero spread.
                result = await query
                    .GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = DbFunctions.StandardDeviation(g.Select(s => s.Torque)) ?? 0,
                        Count = g.Count(),
                    })
                    .ToListAsync();
            }

            // An empty query yields no group and therefore no roll-up.
            if (!result.Any())
            {
                return null;
            }

            var first = result.First();
            // Only Torque is copied from the result, so SigmaTorque, the source id and the time
            // stay at their defaults.
            var obs = new TorqueObs()
            {
                Torque = first.Value,
            };

            return new RollUpObservation<TorqueObs>(obs, outputType, first.Count);
        }

        /// <summary>
        /// Gives each (Torque, Count) pair to roll and stores its result as Torque. Returns null
        /// for empty input, and takes the source id and time from the first entry.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<TorqueObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            var first = typed.FirstOrDefault()?.Obs;

            if (first == null)
            {
                return null;
            }

            var x = roll(typed.Select(s => (s.Obs.Torque, s.Count)));

            var obs = new TorqueObs()
            {
                DataSourceId = first.DataSourceId,
                Torque = x,
                UtcTime = first.UtcTime
            };

            return obs;
        }
    }
}
