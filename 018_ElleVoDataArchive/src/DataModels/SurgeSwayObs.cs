/*
 * Keeps a paired surge and sway reading and aggregates both in one pass. GetRollUpAsync asks the
 * database for the same statistic on each axis in a single grouped row, returning Surge in Value
 * and Sway in Value1 alongside the shared row count. RollUp then merges such results axis by axis
 * with a caller-supplied function.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common.Time;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.DataModels
{
    #region SurgeSwayObs
    public class SurgeSwayObs : BaseObs
    {
        public double Surge { get; set; }

        public double Sway { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Both values with six decimals, separated by a space, e.g. 1.500000 -0.250000.
            return $"{Surge:0.000000} {Sway:0.000000}";
        }

        public static async Task<RollUpObservation<SurgeSwayObs>> GetRollUpAsync(IQueryable<SurgeSwayObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> result = null;
            if (outputType == StatOption.Average)
            {
                // Constant key 1 gathers every row into one group, so both axes and the count come
                // from the same set of rows; an empty query returns no group.
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Average(s => s.Surge),
                    Value1 = g.Average(s => s.Sway),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Min)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Min(s => s.Surge),
                    Value1 = g.Min(s => s.Sway),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Max)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Max(s => s.Surge),
                    Value1 = g.Max(s => s.Sway),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = DbFunctions.StandardDeviation(g.Select(s => s.Surge)) ?? 0.0,
                    Value1 = DbFunctions.StandardDeviation(g.Select(s => s.Sway)) ?? 0.0,
                    Count = g.Count()
                });
            }

            var results = await result.ToListAsync();

            if (!results.Any())
                return null;

            var first = results.First();

            // Value1 carries Sway; source and time are left unset on this aggregate.
            return new RollUpObservation<SurgeSwayObs>(new SurgeSwayObs { Surge = first.Value,Sway  = first.Value1 }, outputType, first.Count);
        }

        internal static BaseObs RollUp(IEnumerable<RollUpObservation<SurgeSwayObs>> typed, Func<IEnumerable<(double Value, int Count)>, double> roll)
        {
            var sample = typed.FirstOrDefault()?.Obs;
            if (sample == null)
            {
                return null;
            }
            return new SurgeSwayObs()
            {
                DataSourceId = sample.DataSourceId,
                Surge = roll(typed.Select(s => (s.Obs.Surge, s.Count))),
                Sway = roll(typed.Select(s => (s.Obs.Sway, s.Count))),
                UtcTime = sample.UtcTime
            };
        }
    }
    #endregion

}
