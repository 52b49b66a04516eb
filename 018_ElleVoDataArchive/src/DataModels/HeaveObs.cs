/*
 * Holds heave and force readings, each in its own observation type, and gives both the same
 * two-stage statistics. GetRollUpAsync turns a database query into one aggregate row (average,
 * minimum, maximum or standard deviation) with the number of rows it covered, wrapped as a
 * RollUpObservation. RollUp later combines a sequence of those results into one observation, using
 * a caller-supplied function over (value, count) pairs. Conversion to a core Observation is
 * delegated to ToObs.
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

    #region HeaveObs
    public class HeaveObs : BaseObs
    {
        public double Heave { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Six fixed decimals in the current culture, e.g. -0.5 shows as -0.500000.
            return $"{Heave:0.000000}";
        }

        public static async Task<RollUpObservation<HeaveObs>> GetRollUpAsync(IQueryable<HeaveObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> result = null;
            if (outputType == StatOption.Average)
            {
                // The constant key 1 puts all rows in one group, so the database returns at most
                // one row carrying both the aggregate and the count.
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Average(s => s.Heave),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Min)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Min(s => s.Heave),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Max)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Max(s => s.Heave),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = DbFunctions.StandardDeviation(g.Select(s => s.Heave)) ?? 0,
                    Count = g.Count()
                });
            }

            var results = await result.ToListAsync();

            // An empty query produces no group, so null is returned instead of a zero-valued
            // result.
            if (!results.Any())
                return null;

            var first = results.First();

            // The returned HeaveObs carries only the aggregate value; DataSourceId and UtcTime are
            // not set here.
            return new RollUpObservation<HeaveObs>(new HeaveObs { Heave = first.Value }, outputType, first.Count);
        }

        internal static BaseObs RollUp(IEnumerable<RollUpObservation<HeaveObs>> typed, Func<IEnumerable<(double Value, int Count)>, double> roll)
        {
            // The first item supplies source and time for the result; an empty sequence, or a
            // first item without an observation, gives null.
            var sample = typed.FirstOrDefault()?.Obs;
            if (sample == null)
            {
                return null;
            }
            return new HeaveObs()
            {
                DataSourceId = sample.DataSourceId,
                Heave = roll(typed.Select(s => (s.Obs.Heave, s.Count))),
                UtcTime = sample.UtcTime
            };
        }
    }
    #endregion

    /// <summary>
    /// Same pattern as HeaveObs for a force value, with an optional sigma that neither the
    /// statistics nor RollUp carry.
    /// </summary>
    public class ForceObs : BaseObs
    {
        public double Force { get; set; }

        public double? SigmaForce { get; set; }
        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            return $"{Force:0.000000}";
        }

        public static async Task<RollUpObservation<ForceObs>> GetRollUpAsync(IQueryable<ForceObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> result = null;
            if (outputType == StatOption.Average)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Average(s => s.Force),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Min)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Min(s => s.Force),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Max)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Max(s => s.Force),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = DbFunctions.StandardDeviation(g.Select(s => s.Force)) ?? 0,
                    Count = g.Count()
                });
            }

            var results = await result.ToListAsync();

            if (!results.Any())
                return null;

            var first = results.First();

            return new RollUpObservation<ForceObs>(new ForceObs { Force = first.Value }, outputType, first.Count);
        }

        public static BaseObs RollUp(IEnumerable<RollUpObservation<ForceObs>> typed, Func<IEnumerable<(double Value, int Count)>, double> roll)
        {
            var sample = typed.FirstOrDefault()?.Obs;
            if (sample == null)
            {
                return null;
            }
            // SigmaForce is not set on the merged observation.
            return new ForceObs()
            {
                DataSourceId = sample.DataSourceId,
                Force = roll(typed.Select(s => (s.Obs.Force, s.Count))),
                UtcTime = sample.UtcTime
            };
        }
    }
}
