/*
 * Holds a distance-and-angle observation and builds its summary statistics. GetRollUpAsync reduces
 * a whole database query to one average, minimum, maximum or standard deviation per field, plus
 * the row count, and wraps the result as a roll-up. RollUp then merges several such roll-ups by
 * passing each field's value and count pairs to a function the caller supplies, and keeps the
 * source and time of the first one.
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
    public class DistanceAngleObs : BaseObs
    {
        public double Distance { get; set; }

        public double Angle { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }
        public override string GetDisplayText()
        {
            // Distance shows three decimals and angle two, e.g. 12.3456 and 45.678 give "12.346,
            // 45.68".
            return $"{Distance:F3}, {Angle:F2}";
        }

        public static async Task<RollUpObservation<DistanceAngleObs>> GetRollUpAsync(IQueryable<DistanceAngleObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> values = null;
            if (outputType == StatOption.Average)
            {
                // Grouping on a constant puts every row in one group, so the aggregates cover the
                // whole query and run as a single database query; the same shape repeats in each
                // branch.
                values = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue
                    {
                        Value = g.Average(s => s.Distance),
                        Value1 = g.Average(s => s.Angle),
                        Count = g.Count()
                    });
            }
            else if (outputType == StatOption.Min)
            {
                values = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue
                    {
                        Value = g.Min(s => s.Distance),
                        Value1 = g.Min(s => s.Angle),
                        Count = g.Count()
                    });
            }
            else if (outputType == StatOption.Max)
            {
                values = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue
                    {
                        Value = g.Max(s => s.Distance),
                        Value1 = g.Max(s => s.Angle),
                        Count = g.Count()
                    });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // The provider returns null for a single value, so the standard deviation falls
                // back to 0 in that case.
                values = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue
                    {
                        Value = DbFunctions.StandardDeviation(g.Select(s => s.Distance)) ?? 0,
                        Value1 = DbFunctions.StandardDeviation(g.Select(s => s.Angle)) ?? 0,
                        Count = g.Count()
                    });
            }
            // An empty query yields no group at all, so the list is empty and the method returns
            // null rather than a roll-up with a count of zero.
            var results = await values.ToListAsync();
            if (!results.Any())
            {
                return null;
            }
            var obs = results.First();
            return new RollUpObservation<DistanceAngleObs>(new DistanceAngleObs
            {
                Distance = obs.Value,
                Angle = obs.Value1,
            }, outputType, obs.Count);
        }

        internal static BaseObs RollUp(IEnumerable<RollUpObservation<DistanceAngleObs>> typed, Func<IEnumerable<(double, int)>,double> roll)
        {
            var firstDistanceAngle = typed.FirstOrDefault()?.Obs;
			if( firstDistanceAngle == null )
			{
				return null;
			}
            // Each roll-up gives its value with its row count, e.g. averages 2.0 over 3 rows and
            // 4.0 over 1 row reach roll as (2.0, 3) and (4.0, 1); roll alone decides how they
            // combine.
            var Distance = roll(typed.Select(s => (s.Obs.Distance, s.Count)));
            var Angle = roll(typed.Select(s => (s.Obs.Angle, s.Count)));
			// Only the first roll-up's data source and time are kept.
			return new DistanceAngleObs
			{
				DataSourceId = firstDistanceAngle.DataSourceId,
				Distance = Distance,
				Angle = Angle,
				UtcTime = firstDistanceAngle.UtcTime
			};
        }
    }
}
