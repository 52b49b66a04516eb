/*
 * Keeps one linear acceleration sample (X, Y, Z and their sigmas) as a BaseObs row, and reduces
 * sets of such rows to summary values. GetRollUpAsync sends one aggregate query for the chosen
 * statistic and returns the per-axis result with the row count in a RollUpObservation. RollUp
 * takes several such results and folds their Obs and Count through the combiner it is given.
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
    public class LinearAccelerationObs : BaseObs
    {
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
        /// Builds a space-separated line from Reference followed by only the values that are set,
        /// each with six decimals in the current culture; Reference 0 with X = 1.5 and everything
        /// else null gives "0 1.500000".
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

        /// <summary>
        /// Each branch only builds the query for the statistic outputType selects; the database
        /// runs it once, at ToListAsync.
        /// </summary>
        public static async Task<RollUpObservation<LinearAccelerationObs>> GetRollUpAsync(IQueryable<LinearAccelerationObs> query, StatOption outputType)
        {
            IQueryable<QueryNullableDoubleValue> roll = null;
            if (outputType == StatOption.Average)
            {
                // The constant key merges all rows into a single group, so one result row carries
                // the three aggregates and Count; the SQL aggregate ignores nulls, and an axis
                // with no values gives null.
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
                // Passes the nullable column, so null rows go into the database function as they
                // are; a null deviation stays null.
                roll = query.GroupBy(s => 1).Select(g => new QueryNullableDoubleValue()
                {
                    Value = DbFunctions.StandardDeviation(g.Select(s => s.X)),
                    Value1 = DbFunctions.StandardDeviation(g.Select(s => s.Y)),
                    Value2 = DbFunctions.StandardDeviation(g.Select(s => s.Z)),
                    Count = g.Count()
                });
            }
            var list = await roll.ToListAsync();
            // No rows means no group and an empty list, which is reported as null rather than as a
            // zero-count roll-up.
            if (!list.Any())
                return null;

            var s = list.First();
            // The roll-up carries only X, Y and Z; the other members are not set here.
            LinearAccelerationObs obj = new LinearAccelerationObs()
            {
                X = s.Value,
                Y = s.Value1,
                Z = s.Value2,
            };
            return new RollUpObservation<LinearAccelerationObs>(obj, outputType, s.Count);
        }

        /// <summary>
        /// Yields null for an empty typed or when any roll-up has a null axis; otherwise each axis
        /// is combined on its own from (value, count) pairs taken in typed order.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<LinearAccelerationObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            var temp = typed.FirstOrDefault()?.Obs;
            if (temp == null)
                return null;


            if (typed.Any(s => !s.Obs.X.HasValue || !s.Obs.Y.HasValue || !s.Obs.Z.HasValue))
                return null;

            var x = roll(typed.Select(s => (s.Obs.X.Value, s.Count)));
            var y = roll(typed.Select(s => (s.Obs.Y.Value, s.Count)));
            var z = roll(typed.Select(s => (s.Obs.Z.Value, s.Count)));

            // DataSourceId and UtcTime come from the first roll-up; the sigmas and Reference stay
            // unset.
            return new LinearAccelerationObs()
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
