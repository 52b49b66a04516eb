/*
 * Represents one linear velocity sample (X, Y, Z plus sigmas) stored as a BaseObs row, and derives
 * statistics from sets of them. GetRollUpAsync aggregates a filtered query into one
 * RollUpObservation holding the per-axis statistic and the row count. RollUp combines a list of
 * those through a supplied function into a single observation.
 */
using System;
using System.Threading.Tasks;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.Query.Models;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;

namespace ElleVo.DataArchive.DataModels
{
    public class LinearVelocityObs : BaseObs
    {
        /// <summary>
        /// Reference is non-nullable and always leads the display text, even on a roll-up result
        /// where it is left unset.
        /// </summary>
        public int Reference { get; set; }
        public double? X { get; set; }
        public double? Y { get; set; }
        public double? Z { get; set; }

        public double? XSigma { get; set; }
        public double? YSigma { get; set; }
        public double? ZSigma { get; set; }


        public override NavViewCore.Observations.Observation GetCoreObs()
        {
            return this.ToObs();
        }

        /// <summary>
        /// Unset values are skipped rather than shown as blanks, so the same position can hold
        /// different fields: with X null, Y = 2 and Z = 3 on Reference 7, the text is "7 2.000000
        /// 3.000000".
        /// </summary>
        public override string GetDisplayText()
        {
            StringBuilder bd = new StringBuilder();
            bd.Append(Reference);
            if (X.HasValue)
                bd.AppendFormat(" {0:0.000000}", X);
            if (Y.HasValue)
                bd.AppendFormat(" {0:0.000000}", Y);
            if (Z.HasValue)
                bd.AppendFormat(" {0:0.000000}", Z);

            if (XSigma.HasValue)
                bd.AppendFormat(" {0:0.000000}", XSigma);
            if (YSigma.HasValue)
                bd.AppendFormat(" {0:0.000000}", YSigma);
            if (ZSigma.HasValue)
                bd.AppendFormat(" {0:0.000000}", ZSigma);

            return bd.ToString();
        }

        public static async Task<RollUpObservation<LinearVelocityObs>> GetRollUpAsync(IQueryable<LinearVelocityObs> query, StatOption outputType)
        {
            IQueryable<QueryNullableDoubleValue> roll = null;
            if (outputType == StatOption.Average)
            {
                // Grouping by a constant gives one group over the whole query, letting a single
                // statement return all three averages and Count; null X, Y or Z values are left
                // out of the average.
                roll = query.GroupBy(s => 1).Select(g => new QueryNullableDoubleValue()
                {
                    Value = g.Average(s => s.X),
                    Value1 = g.Average(s => s.Y),
                    Value2 = g.Average(s => s.Z),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Min)
            {
                roll = query.GroupBy(s => 1).Select(g => new QueryNullableDoubleValue()
                {
                    Value = g.Min(s => s.X),
                    Value1 = g.Min(s => s.Y),
                    Value2 = g.Min(s => s.Z),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Max)
            {
                roll = query.GroupBy(s => 1).Select(g => new QueryNullableDoubleValue()
                {
                    Value = g.Max(s => s.X),
                    Value1 = g.Max(s => s.Y),
                    Value2 = g.Max(s => s.Z),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // Keeps the nullable result, so a group whose deviation comes back null gives a
                // null value.
                roll = query.GroupBy(s => 1).Select(g => new QueryNullableDoubleValue()
                {
                    Value = DbFunctions.StandardDeviation(g.Select(s => s.X)),
                    Value1 = DbFunctions.StandardDeviation(g.Select(s => s.Y)),
                    Value2 = DbFunctions.StandardDeviation(g.Select(s => s.Z)),
                    Count = g.Count()
                });
            }
            // The query built above executes here; with no matching rows there is no group, and
            // the method returns null.
            var list = await roll.ToListAsync();
            if (!list.Any())
                return null;

            var s = list.First();
            LinearVelocityObs obj = new LinearVelocityObs()
            {
                X = s.Value,
                Y = s.Value1,
                Z = s.Value2,
            };
            // Count is the number of grouped rows, including rows whose axes were null.
            return new RollUpObservation<LinearVelocityObs>(obj, outputType, s.Count);
        }

        /// <summary>
        /// Gives null if typed is empty or if any roll-up is missing X, Y or Z; these checks run
        /// before any call to roll.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<LinearVelocityObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            var temp = typed.FirstOrDefault()?.Obs;
            if (temp == null)
                return null;


            if (typed.Any(s => !s.Obs.X.HasValue || !s.Obs.Y.HasValue || !s.Obs.Z.HasValue))
                return null;

            // The combiner sees each axis separately, as (value, count) pairs in typed order, so
            // the counts from GetRollUpAsync reach it alongside the values.
            var x = roll(typed.Select(s => (s.Obs.X.Value, s.Count)));
            var y = roll(typed.Select(s => (s.Obs.Y.Value, s.Count)));
            var z = roll(typed.Select(s => (s.Obs.Z.Value, s.Count)));

            // The result takes DataSourceId and UtcTime from the first roll-up and leaves the
            // sigmas unset.
            return new LinearVelocityObs()
            {
                DataSourceId = temp.DataSourceId,
                X = x,
                Y = y,
                Z = z,
                UtcTime = temp.UtcTime,
            };
        }

    }
}
