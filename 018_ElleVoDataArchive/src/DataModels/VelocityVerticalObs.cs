/*
 * Stores one vertical velocity component Z with an optional sigma and summarizes sets of these
 * records. GetRollUpAsync asks the database for one statistic of Z plus the row count in a single
 * grouped query. RollUp merges several such summaries in memory using the caller's combining
 * function.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.DataModels
{
    public class VelocityVerticalObs: BaseObs
    {
        public double Z { get; set; }
        public double? SigmaZ { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Six decimal places, e.g. -0.1 renders as "-0.100000".
            return $"{Z:0.000000}";
        }

        /// <summary>
        /// Grouping by the constant 1 yields at most one group, so the list holds either one row or
        /// none. No rows means null is returned rather than a zero value.
        /// </summary>
        public static async Task<RollUpObservation<VelocityVerticalObs>> GetRollUpAsync(IQueryable<VelocityVerticalObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> rollObs = null;
            if (outputType == StatOption.Average)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = g.Average(s => s.Z),
                        Count = g.Count()
                    });
            
            if (outputType == StatOption.Min)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = g.Min(s => s.Z),
                        Count = g.Count()
                    });
            if (outputType == StatOption.Max)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = g.Max(s => s.Z),
                        Count = g.Count()
                    });
            // A null standard deviation comes back as 0, so callers cannot tell a zero spread from
            // a null result.
            if (outputType== StatOption.StandardDeviation)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = DbFunctions.StandardDeviation(g.Select(s => s.Z)) ?? 0d,
                        Count = g.Count()
                    });

            var res = await rollObs.ToListAsync();
            if (!res.Any())
                return null;
            var result = res.First();
            // The wrapper keeps the row count so that RollUp can pass it to roll; only Z is set on
            // the observation.
            return new RollUpObservation<VelocityVerticalObs>(new VelocityVerticalObs(){Z = result.Value}, outputType, result.Count);
        }

        /// <summary>
        /// roll receives (Z, count) pairs, e.g. (1.0, 4) and (3.0, 1), for which a count-weighted
        /// mean would return (4 + 3) / 5 = 1.4. The first entry's source and time are reused, and
        /// an empty input gives null.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<VelocityVerticalObs>> typed, Func<IEnumerable<(double Value, int Count)>, double> roll)
        {
            var obs = typed.FirstOrDefault()?.Obs;
            if (obs == null)
                return null;
            var zAve = roll(typed.Select(s => (s.Obs.Z, s.Count)));
            return new VelocityVerticalObs() { DataSourceId = obs.DataSourceId, Z = zAve, UtcTime = obs.UtcTime };

        }
    }
}
