/*
 * Holds a pitch and roll pair, each with an optional sigma, and aggregates sets of these records.
 * GetRollUpAsync computes the chosen statistic for both angles in one database query, returning
 * pitch in Value and roll in Value1 along with the row count. RollUp merges several such results
 * in memory by calling the supplied function once per angle. The two angles stay aligned because
 * both use the same statistic and the same count.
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
    public class PitchRollObs: BaseObs
    {
        public double Pitch { get; set; }
        public double Roll { get; set; }
        public double? SigmaPitch { get; set; }
        public double? SigmaRoll { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Both angles use six decimal places separated by a space, e.g. 1.5 and -2 give
            // "1.500000 -2.000000".
            return $"{Pitch:0.000000} {Roll:0.000000}";
        }

        /// <summary>
        /// GroupBy on a constant collapses all rows into one group, and an empty query gives no
        /// group, so the method returns null. Each branch fills Value with the pitch statistic and
        /// Value1 with the roll statistic.
        /// </summary>
        public static async Task<RollUpObservation<PitchRollObs>> GetRollUpAsync(IQueryable<PitchRollObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> rollObs = null;
            if (outputType == StatOption.Average)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = g.Average(s => s.Pitch),
                        Value1 = g.Average(s => s.Roll),
                        Count = g.Count()
                    });
            
            if (outputType == StatOption.Min)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = g.Min(s => s.Pitch),
                        Value1 = g.Min(s => s.Roll),
                        Count = g.Count()
                    });
            if (outputType == StatOption.Max)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = g.Max(s => s.Pitch),
                        Value1 = g.Max(s => s.Roll),
                        Count = g.Count()
                    });
            // Each angle's null standard deviation is replaced by 0 on its own.
            if (outputType== StatOption.StandardDeviation)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = DbFunctions.StandardDeviation(g.Select(s => s.Pitch)) ?? 0d,
                        Value1 = DbFunctions.StandardDeviation(g.Select(s => s.Roll)) ?? 0d,
                        Count = g.Count()
                    });

            var res = await rollObs.ToListAsync();
            if (!res.Any())
                return null;
            var result = res.First();
            // Only Pitch and Roll are set; time, source and both sigmas stay at their defaults.
            return new RollUpObservation<PitchRollObs>(
                new PitchRollObs(){Pitch = result.Value,Roll = result.Value1},
                outputType, result.Count);
        }

        /// <summary>
        /// roll is applied to pitch and to roll separately, each paired with the same per-entry
        /// counts. The first entry supplies DataSourceId and UtcTime, and an empty sequence returns
        /// null.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<PitchRollObs>> typed, Func<IEnumerable<(double Value, int Count)>, double> roll)
        {
            var obs = typed.FirstOrDefault()?.Obs;
            if (obs == null)
                return null;
            var pitchAve = roll(typed.Select(s => (s.Obs.Pitch, s.Count)));
            var rollAve = roll(typed.Select(s => (s.Obs.Roll, s.Count)));
                
            return new PitchRollObs { DataSourceId = obs.DataSourceId, Pitch = pitchAve,Roll = rollAve,  UtcTime = obs.UtcTime };
        }
    }
}
