/*
 * Aggregates USBL position observations made of X, Y and Z coordinates, plus a code, a reference
 * and optional per-axis sigmas. GetRollUpAsync has the database reduce a query to one statistic
 * per axis and a row count in a single grouped row, returned as a UsblObs in a RollUpObservation.
 * RollUp combines several such roll-ups axis by axis with a function from the caller, keeping the
 * first entry's source and time. Only the three coordinates are aggregated.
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

    public class UsblObs : BaseObs
    {
        public string Code { get; set; }
        public int UsblReference { get; set; }

        /// <summary>
        /// X
        /// </summary>
        public double X { get; set; }
        /// <summary>
        /// Y
        /// </summary>
        public double Y { get; set; }
        /// <summary>
        /// Z
        /// </summary>
        public double Z { get; set; }
        /// <summary>
        /// Sigma X
        /// </summary>
        public double? SigmaX { get; set; }
        /// <summary>
        /// Sigma Y
        /// </summary>
        public double? SigmaY { get; set; }
        /// <summary>
        /// Sigma Z
        /// </summary>
        public double? SigmaZ { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }


        public override string GetDisplayText()
        {
            // Prints X, Y and Z separated by spaces, each to six fixed decimals under the current
            // culture, for example "1.000000 -2.500000 30.000000".
            return $"{X:0.000000} {Y:0.000000} {Z:0.000000}";
        }



        public static async Task<RollUpObservation<UsblObs>> GetRollUpAsync(IQueryable<UsblObs> query, StatOption outputType)
        {
            // Value stands for X, Value1 for Y and Value2 for Z in every branch, and the read-back
            // below relies on that order.
            IQueryable<QueryDoubleValue> queryObject = null;
            if (outputType == StatOption.Average)
            {
                // The constant key 1 gathers all rows into a single group, so each per-axis
                // statistic and the count come back in one database row.
                queryObject = query.GroupBy(s => 1)
                .Select(g =>
                    new QueryDoubleValue()
                    {
                        Value = g.Average(s => s.X),
                        Value1 = g.Average(s => s.Y),
                        Value2 = g.Average(s => s.Z),
                        Count = g.Count()
                    });
            }
            if (outputType == StatOption.Min)
            {
                // Minima are taken per axis independently, so the resulting point may not match
                // any single stored fix.
                queryObject = query.GroupBy(s => 1).Select(g =>
                    new QueryDoubleValue()
                    {
                        Value = g.Min(s => s.X),
                        Value1 = g.Min(s => s.Y),
                        Value2 = g.Min(s => s.Z),
                        Count = g.Count()
                    });
            }
            if (outputType == StatOption.Max)
            {
                queryObject = query.GroupBy(s => 1).Select(g =>
                    new QueryDoubleValue()
                    {
                        Value = g.Max(s => s.X),
                        Value1 = g.Max(s => s.Y),
                        Value2 = g.Max(s => s.Z),
                        Count = g.Count()
                    });
            }
            if (outputType == StatOption.StandardDeviation)
            {
                // Each axis gets its own standard deviation, taken as zero when the database
                // function returns null for a single row.
                queryObject = query.GroupBy(s => 1).Select(g =>
                    new QueryDoubleValue()
                    {
                        Value = DbFunctions.StandardDeviation(g.Select(s => s.X)) ?? 0,
                        Value1 = DbFunctions.StandardDeviation(g.Select(s => s.Y)) ?? 0,
                        Value2 = DbFunctions.StandardDeviation(g.Select(s => s.Z)) ?? 0,

                        Count = g.Count()
                    });
            }

            var result = await queryObject.ToListAsync();
            // An empty query yields no group, so this returns null instead of a zero-count
            // roll-up.
            if (!result.Any())
            {
                return null;
            }
            var item = result.First();
            // Only the coordinates are filled. Code, UsblReference, the sigmas, DataSourceId and
            // UtcTime keep their defaults.
            var obs = new UsblObs()
            {
                X = item.Value,
                Y = item.Value1,
                Z = item.Value2
            };
            return new RollUpObservation<UsblObs>(obs, outputType, item.Count);
        }

        internal static BaseObs RollUp(IEnumerable<RollUpObservation<UsblObs>> typed, Func<IEnumerable<(double val, int ct)>, double> roll)
        {
            // Null when the sequence is empty. After that the sequence is enumerated once per
            // axis, so a lazy source runs three more times.
            var first = typed.FirstOrDefault()?.Obs;
            if (first == null)
            {
                return null;
            }

            // Each axis is rolled on its own with the same counts. Under a count-weighted mean, X
            // values 10.0 over 1 row and 20.0 over 4 rows give (10 + 80) / 5 = 18.0.
            var x = roll(typed.Select(s =>
            {
                return (s.Obs.X, s.Count);
            }));

            var y = roll(typed.Select(s =>
            {
                return (s.Obs.Y, s.Count);
            }));

            var z = roll(typed.Select(s =>
            {
                return (s.Obs.Z, s.Count);
            }));


            // Source and time come from the first roll-up alone; Code, UsblReference and the
            // sigmas are not carried into the merged result.
            return new UsblObs
            {
                DataSourceId = first.DataSourceId,

                X = x,
                Y = y,
                Z = z,
                UtcTime = first.UtcTime
            };
        }
    }

}
