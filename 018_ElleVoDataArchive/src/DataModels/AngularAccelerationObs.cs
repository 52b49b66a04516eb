/*
 * Stores one angular acceleration record as an integer reference plus optional pitch, roll and
 * heading values with optional sigmas, and turns it into display text or a core observation.
 * GetRollUpAsync collapses a whole query into one server-side aggregate of pitch, roll and heading
 * for the chosen statistic, and keeps the row count. RollUp then merges several such aggregates
 * into one observation through a caller-supplied combining function. The merged observation takes
 * its data source and time from the first entry. Sigmas are not carried through either roll-up.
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
    public class AngularAccelerationObs : BaseObs
    {
        public int Reference { get; set; }
        public double? Pitch { get; set; }
        public double? Roll { get; set; }
        public double? Heading { get; set; }
        public double? PitchSigma { get; set; }
        public double? RollSigma { get; set; }
        public double? HeadingSigma { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        /// <summary>
        /// Writes the reference, then each non-null value in the order pitch, roll, heading and
        /// their three sigmas, each with six decimals and a leading space. A null value leaves no
        /// gap, so a missing pitch moves roll into the first number slot. For example, Reference 3
        /// with only Pitch 0.5 set gives "3 0.500000".
        /// </summary>
        public override string GetDisplayText()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(Reference);

            if (Pitch != null)
            {
                sb.AppendFormat(" {0:0.000000}", Pitch);
            }
            if (Roll != null)
            {
                sb.AppendFormat(" {0:0.000000}", Roll);
            }
            if (Heading != null)
            {
                sb.AppendFormat(" {0:0.000000}", Heading);
            }
            if (PitchSigma != null)
            {
                sb.AppendFormat(" {0:0.000000}", PitchSigma);
            }
            if (RollSigma != null)
            {
                sb.AppendFormat(" {0:0.000000}", RollSigma);
            }
            if (HeadingSigma != null)
            {
                sb.AppendFormat(" {0:0.000000}", HeadingSigma);
            }

            return sb.ToString();
        }

        public static async Task<RollUpObservation<AngularAccelerationObs>> GetRollUpAsync(IQueryable<AngularAccelerationObs> query, StatOption outputType)
        {
            IQueryable<QueryNullableDoubleValue> queryRollUp = null;
            if (outputType == StatOption.Average)
            {
                // Grouping on the constant 1 puts every row in a single group, so the three
                // aggregates and the count come back as one row. With no input rows there is no
                // group at all. Average, Min and Max run on nullable columns here, so each result
                // stays nullable.
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryNullableDoubleValue
                               {
                                   Value = g.Average(s => s.Pitch),
                                   Value1 = g.Average(s => s.Roll),
                                   Value2 = g.Average(s => s.Heading),
                                   Count = g.Count()
                               });
            }
            else if (outputType == StatOption.Min)
            {
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryNullableDoubleValue
                               {
                                   Value = g.Min(s => s.Pitch),
                                   Value1 = g.Min(s => s.Roll),
                                   Value2 = g.Min(s => s.Heading),
                                   Count = g.Count()
                               });
            }
            else if (outputType == StatOption.Max)
            {
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryNullableDoubleValue
                               {
                                   Value = g.Max(s => s.Pitch),
                                   Value1 = g.Max(s => s.Roll),
                                   Value2 = g.Max(s => s.Heading),
                                   Count = g.Count()
                               });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // DbFunctions.StandardDeviation works only inside a LINQ to Entities query and
                // takes the nullable columns directly; the result is kept nullable.
                queryRollUp = query.GroupBy(s => 1)
                               .Select(g => new QueryNullableDoubleValue
                               {
                                   Value = DbFunctions.StandardDeviation(g.Select(s => s.Pitch)),
                                   Value1 = DbFunctions.StandardDeviation(g.Select(s => s.Roll)),
                                   Value2 = DbFunctions.StandardDeviation(g.Select(s => s.Heading)),
                                   Count = g.Count()
                               });
            }

            // An empty list means the query matched nothing, so the method returns null instead of
            // a roll-up with count 0.
            var first = await queryRollUp.ToListAsync();

            if (!first.Any())
            {
                return null;
            }

            var computed = first.First();

            // Only pitch, roll and heading are filled in; the reference, sigmas, source and time
            // keep their defaults. The count records how many rows fed the statistic.
            return new RollUpObservation<AngularAccelerationObs>(
                new AngularAccelerationObs()
                {
                    Pitch = computed.Value,
                    Roll = computed.Value1,
                    Heading = computed.Value2
                },
                outputType,
                computed.Count);
        }

        /// <summary>
        /// Merges per-chunk aggregates into one observation. For each axis, roll receives (value,
        /// count) pairs, so a count-weighted mean of (2.0, 3) and (4.0, 1) would give (6 + 4) / 4 =
        /// 2.5. An empty input returns null.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<AngularAccelerationObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            var first = typed.FirstOrDefault()?.Obs;
            if (first == null)
            {
                return null;
            }

            // A null axis in any entry makes the whole result null, because the .Value reads below
            // need all three axes present on every entry.
            if (typed.Any(s => s.Obs.Pitch == null || s.Obs.Roll == null || s.Obs.Heading == null))
            {
                return null;
            }

            var Pitch = roll(typed.Select(s => (s.Obs.Pitch.Value, s.Count)));
            var Roll = roll(typed.Select(s => (s.Obs.Roll.Value, s.Count)));
            var Heading = roll(typed.Select(s => (s.Obs.Heading.Value, s.Count)));

            // The data source and UTC time come from the first entry only.
            var d = new AngularAccelerationObs()
            {
                DataSourceId = first.DataSourceId,
                Pitch = Pitch,
                Roll = Roll,
                Heading = Heading,
                UtcTime = first.UtcTime
            };

            return d;
        }
    }
}
