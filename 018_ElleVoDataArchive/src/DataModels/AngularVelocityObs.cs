/*
 * Stores one angular velocity sample (pitch, roll, heading and their sigmas) as a BaseObs row, and
 * condenses sets of such rows into statistics. GetRollUpAsync runs one aggregate query over a
 * filtered set and wraps the chosen per-axis statistic with the row count in a RollUpObservation.
 * RollUp then merges several of those results, reading their Obs and Count, through a combiner the
 * caller supplies.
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
    public class AngularVelocityObs : BaseObs
    {
        public int Reference { get; set; }
        public double? Pitch { get; set; }
        public double? Roll { get; set; }
        public double? Heading { get; set; }

        public double? PitchSigma { get; set; }
        public double? RollSigma { get; set; }
        public double? HeadingSigma { get; set; }


        public override NavViewCore.Observations.Observation GetCoreObs()
        {
            return this.ToObs();
        }

        /// <summary>
        /// Reference comes first, then each present value with six decimals in the current
        /// culture's format; absent values leave no placeholder, so Reference 3, Pitch 0.1, Roll
        /// null, Heading 2 and no sigmas gives "3 0.100000 2.000000".
        /// </summary>
        public override string GetDisplayText()
        {
            StringBuilder bd = new StringBuilder();
            bd.Append(Reference);
            if (Pitch.HasValue)
                bd.AppendFormat(" {0:0.000000}", Pitch);
            if (Roll.HasValue)
                bd.AppendFormat(" {0:0.000000}", Roll);
            if (Heading.HasValue)
                bd.AppendFormat(" {0:0.000000}", Heading);

            if (PitchSigma.HasValue)
                bd.AppendFormat(" {0:0.000000}", PitchSigma);
            if (RollSigma.HasValue)
                bd.AppendFormat(" {0:0.000000}", RollSigma);
            if (HeadingSigma.HasValue)
                bd.AppendFormat(" {0:0.000000}", HeadingSigma);

            return bd.ToString();
        }

        public static async Task<RollUpObservation<AngularVelocityObs>> GetRollUpAsync(IQueryable<AngularVelocityObs> query, StatOption outputType)
        {
            IQueryable<QueryNullableDoubleValue> roll = null;
            if (outputType == StatOption.Average)
            {
                // Grouping on the constant 1 puts every row into one group, so the aggregates and
                // Count cover the whole set in a single query; SQL skips null values here, and an
                // axis that is null in every row comes back null.
                roll = query.GroupBy(s => 1).Select(g => new QueryNullableDoubleValue()
                {
                    Value = g.Average(s => s.Pitch),
                    Value1 = g.Average(s => s.Roll),
                    Value2 = g.Average(s => s.Heading),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Min)
            {
                roll = query.GroupBy(s => 1).Select(g => new QueryNullableDoubleValue()
                {
                    Value = g.Min(s => s.Pitch),
                    Value1 = g.Min(s => s.Roll),
                    Value2 = g.Min(s => s.Heading),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Max)
            {
                roll = query.GroupBy(s => 1).Select(g => new QueryNullableDoubleValue()
                {
                    Value = g.Max(s => s.Pitch),
                    Value1 = g.Max(s => s.Roll),
                    Value2 = g.Max(s => s.Heading),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // The nullable column goes to the database function as it is; a null deviation
                // stays null.
                roll = query.GroupBy(s => 1).Select(g => new QueryNullableDoubleValue()
                {
                    Value = DbFunctions.StandardDeviation(g.Select(s => s.Pitch)),
                    Value1 = DbFunctions.StandardDeviation(g.Select(s => s.Roll)),
                    Value2 = DbFunctions.StandardDeviation(g.Select(s => s.Heading)),
                    Count = g.Count()
                });
            }
            // An empty query yields no group at all, so the list is empty instead of holding a
            // zero-count row.
            var list = await roll.ToListAsync();
            if (!list.Any())
                return null;

            var s = list.First();
            // Only the axes are filled; Reference, the sigmas, DataSourceId and UtcTime are not
            // set on the roll-up.
            AngularVelocityObs obj = new AngularVelocityObs()
            {
                Pitch = s.Value,
                Roll = s.Value1,
                Heading = s.Value2,
            };
            return new RollUpObservation<AngularVelocityObs>(obj, outputType, s.Count);
        }

        /// <summary>
        /// Returns null when typed is empty or when any roll-up lacks one of the three axes, so the
        /// axes are always merged from the same roll-ups.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<AngularVelocityObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            var temp = typed.FirstOrDefault()?.Obs;
            if (temp == null)
                return null;


            if (typed.Any(s => !s.Obs.Pitch.HasValue || !s.Obs.Roll.HasValue || !s.Obs.Heading.HasValue))
                return null;

            // Each axis gets its own call to roll, with one (value, count) pair per roll-up; a
            // count-weighted mean as roll, for example, would turn (2.0, 3) and (4.0, 1) into (6.0
            // + 4.0) / 4 = 2.5.
            var x = roll(typed.Select(s => (s.Obs.Pitch.Value, s.Count)));
            var y = roll(typed.Select(s => (s.Obs.Roll.Value, s.Count)));
            var z = roll(typed.Select(s => (s.Obs.Heading.Value, s.Count)));

            // DataSourceId and UtcTime are taken from the first roll-up only.
            return new AngularVelocityObs()
            {
                DataSourceId = temp.DataSourceId,
                Pitch = x,
                Roll = y,
                Heading = z,
                UtcTime = temp.UtcTime,
            };
        }
    }
}
