/*
 * Holds a lever arm as X, Y and Z offsets with optional per-axis sigmas, formats it as text, and
 * computes aggregate statistics over a query of such records. GetRollUpAsync folds the query into
 * one row of per-axis results plus a row count. RollUp merges several of those into one
 * observation through a caller-supplied combining function. A merged result takes its data source
 * and time from the first entry, and sigmas are never aggregated.
 */
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace ElleVo.DataArchive.DataModels
{
    public class LeverArmObs : BaseObs
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double? XSigma { get; set; }
        public double? YSigma { get; set; }
        public double? ZSigma { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        /// <summary>
        /// X, Y and Z always appear with six decimals, and each sigma is added after a space only
        /// when present. If only ZSigma is set, its value lands in the fourth slot, where XSigma
        /// would otherwise be.
        /// </summary>
        public override string GetDisplayText()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("{0:0.000000} {1:0.000000} {2:0.000000}", X, Y, Z);

            if (XSigma != null)
            {
                sb.AppendFormat(" {0:0.000000}", XSigma);
            }
            if (YSigma != null)
            {
                sb.AppendFormat(" {0:0.000000}", YSigma);
            }
            if (ZSigma != null)
            {
                sb.AppendFormat(" {0:0.000000}", ZSigma);
            }

            return sb.ToString();
        }

        public static async Task<RollUpObservation<LeverArmObs>> GetRollUpAsync(IQueryable<LeverArmObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> queryRollUp = null;
            if (outputType == StatOption.Average)
            {
                // Grouping on a constant gives one group holding every row, so all three axes and
                // the count are computed in one query. An empty input produces no group.
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryDoubleValue
                               {
                                   Value = g.Average(s => s.X),
                                   Value1 = g.Average(s => s.Y),
                                   Value2 = g.Average(s => s.Z),
                                   Count = g.Count()
                               });
            }
            else if (outputType == StatOption.Min)
            {
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryDoubleValue
                               {
                                   Value = g.Min(s => s.X),
                                   Value1 = g.Min(s => s.Y),
                                   Value2 = g.Min(s => s.Z),
                                   Count = g.Count()
                               });
            }
            else if (outputType == StatOption.Max)
            {
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryDoubleValue
                               {
                                   Value = g.Max(s => s.X),
                                   Value1 = g.Max(s => s.Y),
                                   Value2 = g.Max(s => s.Z),
                                   Count = g.Count()
                               });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // Each axis's nullable standard deviation falls back to 0 through ?? 0 so it can
                // be stored in the non-nullable fields.
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryDoubleValue
                               {
                                   Value = DbFunctions.StandardDeviation(g.Select(s => s.X)) ?? 0,
                                   Value1 = DbFunctions.StandardDeviation(g.Select(s => s.Y)) ?? 0,
                                   Value2 = DbFunctions.StandardDeviation(g.Select(s => s.Z)) ?? 0,
                                   Count = g.Count()
                               });
            }

            var first = await queryRollUp.ToListAsync();

            // With no rows the method returns null rather than a zero-count result.
            if (!first.Any())
            {
                return null;
            }

            var computed = first.First();

            // Value, Value1 and Value2 map to X, Y and Z in that order, and the sigmas are left
            // unset.
            return new RollUpObservation<LeverArmObs>(
                new LeverArmObs()
                {
                    X = computed.Value,
                    Y = computed.Value1,
                    Z = computed.Value2
                },
                outputType,
                computed.Count);
        }

        /// <summary>
        /// roll is called once per axis with that axis's (value, count) pairs. For example, taking
        /// the maximum of (1.2, 10) and (1.5, 2) would give 1.5 for that axis. The method returns
        /// null when there are no entries.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<LeverArmObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            var first = typed.FirstOrDefault()?.Obs;
            if (first == null)
            {
                return null;
            }

            var X = roll(typed.Select(s => (s.Obs.X, s.Count)));
            var Y = roll(typed.Select(s => (s.Obs.Y, s.Count)));
            var Z = roll(typed.Select(s => (s.Obs.Z, s.Count)));

            var d = new LeverArmObs()
            {
                DataSourceId = first.DataSourceId,
                X = X,
                Y = Y,
                Z = Z,
                UtcTime = first.UtcTime
            };

            return d;
        }
    }
}
