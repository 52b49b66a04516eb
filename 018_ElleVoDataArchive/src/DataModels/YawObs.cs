/*
 * Holds a yaw reading and computes statistics on it. GetRollUpAsync reduces a query to a single
 * average, minimum, maximum or standard deviation with its row count, and RollUp folds several of
 * those results into one YawObs through a caller-supplied function.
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
    #region YawObs
    public class YawObs : BaseObs
    {
        public double Yaw { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Six fixed decimals, so 90 prints as 90.000000.
            return $"{Yaw:0.000000}";
        }

        public static async Task<RollUpObservation<YawObs>> GetRollUpAsync(IQueryable<YawObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> result = null;
            if (outputType == StatOption.Average)
            {
                // One group for all rows via constant key 1; the average is a plain arithmetic
                // mean of the stored values.
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Average(s => s.Yaw),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Min)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Min(s => s.Yaw),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Max)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Max(s => s.Yaw),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = DbFunctions.StandardDeviation(g.Select(s => s.Yaw)) ?? 0.0,
                    Count = g.Count()
                });
            }

            var results = await result.ToListAsync();

            // Empty input yields no group and therefore a null result rather than an exception
            // from First.
            if (!results.Any())
                return null;

            var first = results.First();

            return new RollUpObservation<YawObs>(new YawObs { Yaw = first.Value }, outputType, first.Count);
        }

        internal static BaseObs RollUp(IEnumerable<RollUpObservation<YawObs>> typed, Func<IEnumerable<(double Value, int Count)>, double> roll)
        {
            // The first element provides DataSourceId and UtcTime; without one there is nothing to
            // merge and null is returned.
            var sample = typed.FirstOrDefault()?.Obs;
            if (sample == null)
            {
                return null;
            }
            return new YawObs()
            {
                DataSourceId = sample.DataSourceId,
                Yaw = roll(typed.Select(s => (s.Obs.Yaw, s.Count))),
                UtcTime = sample.UtcTime
            };
        }
    }
    #endregion

}
