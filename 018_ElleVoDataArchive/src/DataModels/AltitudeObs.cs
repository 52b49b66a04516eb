/*
 * Stores one altitude reading with an optional sigma, turns it into a core DistanceObservation,
 * and aggregates altitudes in two stages. GetRollUpAsync reduces a database query to one average,
 * minimum, maximum or standard deviation plus the row count. RollUp then merges several such
 * results into one AltitudeObs through a caller-supplied function that receives each value with
 * its count.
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

    #region AltitudeObs
    public class AltitudeObs : BaseObs
    {
        public double Altitude { get; set; }

        public double? SigmaAltitude { get; set; }

        public override Observation GetCoreObs()
        {
            // UtcTime is shifted to system time by TimeController, and the altitude and its sigma
            // both go through the same database-to-length mapper; the nullable sigma is handed
            // over as is.
            return new DistanceObservation(TimeController.SystemFromUtc(UtcTime), DatabaseMappers.ToLengthFromDbValue(Altitude), DatabaseMappers.ToLengthFromDbValue(SigmaAltitude));
        }

        public override string GetDisplayText()
        {
            // Six fixed decimals in the current culture, so 12.3456789 shows as 12.345679.
            return $"{Altitude:0.000000}";
        }

        public static async Task<RollUpObservation<AltitudeObs>> GetRollUpAsync(IQueryable<AltitudeObs> query,StatOption outputType)
        {
            IQueryable<QueryDoubleValue> result = null;
            if (outputType == StatOption.Average)
            {
                // Grouping every row under the constant key 1 makes a single group, so the
                // aggregate and the count come back as one row; an empty query yields no group at
                // all.
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Average(s => s.Altitude),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Min)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Min(s => s.Altitude),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Max)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Max(s => s.Altitude),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                result = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = DbFunctions.StandardDeviation(g.Select(s => s.Altitude)) ?? 0,
                    Count = g.Count()
                });
            }

            var results = await result.ToListAsync();

            // Without this check, First would throw on an empty list.
            if (!results.Any())
                return null;

            var first = results.First();

            return new RollUpObservation<AltitudeObs>(new AltitudeObs { Altitude = first.Value },outputType,first.Count);
        }

        internal static BaseObs RollUp(IEnumerable<RollUpObservation<AltitudeObs>> typed, Func<IEnumerable<(double Value, int Count)>, double> roll)
        {
            var sample = typed.FirstOrDefault()?.Obs;
            if (sample == null)
            {
                return null;
            }
            // Only the first item's source and time are kept, and SigmaAltitude is not set. A
            // count-weighted roll turns (2.0, 3) and (4.0, 1) into (6 + 4) / 4 = 2.5.
            return new AltitudeObs()
            {
                DataSourceId = sample.DataSourceId,
                Altitude = roll(typed.Select(s => (s.Obs.Altitude,s.Count))),
                UtcTime = sample.UtcTime
            };
        }
    }
    #endregion
}
