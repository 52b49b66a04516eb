/*
 * Aggregates total station observations, each a slope distance plus horizontal and vertical
 * angles. GetRollUpAsync has the database apply one statistic to each of the three measurements
 * separately, together with a row count, all in a single grouped row. It packs that row into a
 * TotalStationObs inside a RollUpObservation. RollUp merges several roll-ups by running the
 * caller's combining function once per measurement, using the first entry for source and time. The
 * sigma fields take no part in either step.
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

    public class TotalStationObs : BaseObs
    {
        /// <summary>
        /// Slope distance
        /// </summary>
        public double SlopeDistance { get; set; }
        /// <summary>
        /// Horizontal angle
        /// </summary>
        public double HorizontalAngle { get; set; }
        /// <summary>
        /// Vertical angle
        /// </summary>
        public double VerticalAngle { get; set; }
        /// <summary>
        /// Slope distance sigma
        /// </summary>
        public double? SlopeDistanceSigma { get; set; }
        /// <summary>
        /// Horizontal angle sigma
        /// </summary>
        public double? HorizontalAngleSigma { get; set; }
        /// <summary>
        /// Vertical angle sigma
        /// </summary>
        public double? VerticalAngleSigma { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }


        public override string GetDisplayText()
        {
            // The three measurements are joined by spaces, each with six fixed decimals under the
            // current culture, for example "10.000000 1.570796 0.000000".
            return $"{SlopeDistance:0.000000} {HorizontalAngle:0.000000} {VerticalAngle:0.000000}";
        }


        public static async Task<RollUpObservation<TotalStationObs>> GetRollUpAsync(IQueryable<TotalStationObs> query, StatOption outputType)
        {
            // QueryDoubleValue carries three doubles. Here Value holds the horizontal angle,
            // Value1 the slope distance and Value2 the vertical angle, and the read-back below
            // must use the same mapping.
            IQueryable<QueryDoubleValue> queryObject = null;
            if (outputType == StatOption.Average)
            {
                // Every row falls into the group keyed 1, so all three averages and the count come
                // back as one row.
                queryObject = query.GroupBy(s => 1)
                .Select(g =>
                    new QueryDoubleValue()
                    {
                        Value = g.Average(s => s.HorizontalAngle),
                        Value1 = g.Average(s => s.SlopeDistance),
                        Value2 = g.Average(s => s.VerticalAngle),
                        Count = g.Count()
                    });
            }
            if (outputType == StatOption.Min)
            {
                // Each minimum is taken per column on its own, so the result can combine values
                // from different rows.
                queryObject = query.GroupBy(s => 1).Select(g =>
                    new QueryDoubleValue()
                    {
                        Value = g.Min(s => s.HorizontalAngle),
                        Value1 = g.Min(s => s.SlopeDistance),
                        Value2 = g.Min(s => s.VerticalAngle),
                        Count = g.Count()
                    });
            }
            if (outputType == StatOption.Max)
            {
                queryObject = query.GroupBy(s => 1).Select(g =>
                    new QueryDoubleValue()
                    {
                        Value = g.Max(s => s.HorizontalAngle),
                        Value1 = g.Max(s => s.SlopeDistance),
                        Value2 = g.Max(s => s.VerticalAngle),
                        Count = g.Count()
                    });
            }
            // Per-column standard deviations are likewise independent of one another; the three
            // figures need not come from any single observation.
            if (outputType == StatOption.StandardDeviation)
            {
                // Each field has its own standard deviation, taken from the nullable result of the
                // database function, with a null result (a single row) read as zero.
                queryObject = query.GroupBy(s => 1).Select(g =>
                    new QueryDoubleValue()
                    {
                        Value = DbFunctions.StandardDeviation(g.Select(s => s.HorizontalAngle)) ?? 0,
                        Value1 = DbFunctions.StandardDeviation(g.Select(s => s.SlopeDistance)) ?? 0,
                        Value2 = DbFunctions.StandardDeviation(g.Select(s => s.VerticalAngle)) ?? 0,

                        Count = g.Count()
                    });
            }

            var result = await queryObject.ToListAsync();
            // With no matching rows there is no group at all, so the method returns null rather
            // than a zero count.
            if (!result.Any())
            {
                return null;
            }
            var item = result.First();
            // The Value to HorizontalAngle, Value1 to SlopeDistance and Value2 to VerticalAngle
            // mapping mirrors the projections above. Swapping either side alone would mislabel the
            // measurements. Sigmas, source and time are left unset.
            var obs = new TotalStationObs()
            {
                HorizontalAngle = item.Value,
                SlopeDistance = item.Value1,
                VerticalAngle = item.Value2
            };
            return new RollUpObservation<TotalStationObs>(obs, outputType, item.Count);
        }

        internal static BaseObs RollUp(IEnumerable<RollUpObservation<TotalStationObs>> typed, Func<IEnumerable<(double val, int ct)>,double> roll)
        {
            // An empty sequence gives null. The sequence is then walked three more times, once per
            // measurement, so a lazy source is re-evaluated each time.
            var first = typed.FirstOrDefault()?.Obs;
            if (first == null)
            {
                return null;
            }

            // The roll is applied separately to each measurement with the same per-entry counts.
            // For a count-weighted mean, slope distances 100.0 over 3 rows and 104.0 over 1 row
            // give (300 + 104) / 4 = 101.0.
            var slopeDist = roll(typed.Select(s =>
            {
                return (s.Obs.SlopeDistance, s.Count);
            }));

            var horizontalAngle = roll(typed.Select(s =>
            {
                return (s.Obs.HorizontalAngle, s.Count);
            }));

            var verticalAngle = roll(typed.Select(s =>
            {
                return (s.Obs.VerticalAngle, s.Count);
            }));


            // The merged observation takes DataSourceId and UtcTime from the first roll-up only;
            // the sigma fields stay null.
            return new TotalStationObs
            {
                DataSourceId = first.DataSourceId,

                SlopeDistance = slopeDist,
                HorizontalAngle =horizontalAngle,
                VerticalAngle =verticalAngle,
                UtcTime = first.UtcTime
            };
        }
    }
}
