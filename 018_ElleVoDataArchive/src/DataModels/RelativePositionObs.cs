/*
 * Holds a 3D relative position with per-axis accuracy and a radius, and aggregates positions one
 * axis at a time. GetRollUpAsync computes a statistic for each of X, Y and Z in one database query
 * and returns it with the row count. RollUp merges counted results by applying the caller's roll
 * function to each axis on its own. Neither path sets Radius or the accuracy fields, so they stay
 * zero in aggregated objects.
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
    public class RelativePositionObs : BaseObs
    {
        public double XValue { get; set; }
        public double YValue { get; set; }
        public double ZValue { get; set; }
        public double AccuracyX { get; set; }
        public double AccuracyY { get; set; }
        public double AccuracyZ { get; set; }

        public double Radius { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Prints X Y Z, then Radius, then AccuracyX, AccuracyY and AccuracyZ, each with six
            // decimals.
            return $"{XValue:0.000000} {YValue:0.000000} {ZValue:0.000000} {Radius:0.000000} {AccuracyX:0.000000} {AccuracyY:0.000000} {AccuracyZ:0.000000}";
        }

        /// <summary>
        /// Each axis is reduced independently, so one result can mix axes from different rows. For
        /// example, rows (1,5,0) and (3,2,0) give a Min of (1,2,0).
        /// </summary>
        public static async Task<RollUpObservation<RelativePositionObs>> GetRollUpAsync(IQueryable<RelativePositionObs> query, StatOption outputType)
        {
            List<QueryDoubleValue> result = null;

            if (outputType == StatOption.Average)
            {
                // The constant key 1 puts all rows into one group, so each statistic needs a
                // single query. An empty query returns no rows.
                result = await query
                    .GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = g.Average(s => s.XValue),
                        Value1 = g.Average(s => s.YValue),
                        Value2 = g.Average(s => s.ZValue),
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
                        Value = g.Min(s => s.XValue),
                        Value1 = g.Min(s => s.YValue),
                        Value2 = g.Min(s => s.ZValue),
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
                        Value = g.Max(s => s.XValue),
                        Value1 = g.Max(s => s.YValue),
                        Value2 = g.Max(s => s.ZValue),
                        Count = g.Count()
                    })
                    .ToListAsync();
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // The database standard deviation is null when it is undefined, for example for a
                // single row. That axis is then given a spread of zero.
                result = await query
                    .GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = DbFunctions.StandardDeviation(g.Select(s => s.XValue)) ?? 0,
                        Value1 = DbFunctions.StandardDeviation(g.Select(s => s.YValue)) ?? 0,
                        Value2 = DbFunctions.StandardDeviation(g.Select(s => s.ZValue)) ?? 0,
                        Count = g.Count(),
                    })
                    .ToListAsync();
            }

            // No matching rows means there is no roll-up.
            if (!result.Any())
            {
                return null;
            }

            var first = result.First();
            // Value, Value1 and Value2 map to X, Y and Z. Radius and the accuracies are left
            // unset.
            var obs = new RelativePositionObs()
            {
                XValue = first.Value,
                YValue = first.Value1,
                ZValue = first.Value2,
            };

            return new RollUpObservation<RelativePositionObs>(obs, outputType, first.Count);
        }

        /// <summary>
        /// Calls roll three times, once per axis, and each call gets the same counts. With a
        /// count-weighted mean, inputs X=1 (count 1) and X=4 (count 2) give X=3. Returns null for
        /// empty input, and copies identity and time from the first entry.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<RelativePositionObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            var first = typed.FirstOrDefault()?.Obs;

            if (first == null)
            {
                return null;
            }

            var x = roll(typed.Select(s => (s.Obs.XValue, s.Count)));
            var y = roll(typed.Select(s => (s.Obs.YValue, s.Count)));
            var z = roll(typed.Select(s => (s.Obs.ZValue, s.Count)));

            var obs = new RelativePositionObs()
            {
                DataSourceId = first.DataSourceId,
                XValue = x,
                YValue = y,
                ZValue = z,
                UtcTime = first.UtcTime
            };

            return obs;
        }
    }
}
