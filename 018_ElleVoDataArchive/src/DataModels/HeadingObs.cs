/*
 * Holds one heading value with an optional sigma and summarizes sets of these records.
 * GetRollUpAsync pushes one chosen statistic (average, min, max or standard deviation) into the
 * database query and wraps the single result with its row count. RollUp then merges several such
 * summaries in memory through a caller-supplied combining function. GetCoreObs and GetDisplayText
 * present one observation to core code and to display.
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
    public class HeadingObs: BaseObs
    {
        public HeadingObs(DateTime utcTime, double heading, double? sigmaheading)
        {
            UtcTime = utcTime;
            Heading = heading;
            SigmaHeading = sigmaheading;
        }

        public HeadingObs()
        {
        }

        public double Heading { get; set; }
        public double? SigmaHeading { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Six decimal places, so a heading of 12.5 renders as "12.500000".
            return $"{Heading:0.000000}";
        }

        /// <summary>
        /// Grouping on the constant 1 puts every row into one group, so the statistic and the count
        /// come back as a single row from one query. An empty query yields no group, so the list is
        /// empty and null is returned.
        /// </summary>
        public static async Task<RollUpObservation<HeadingObs>> GetRollUpAsync(IQueryable<HeadingObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> rollObs = null;
            if (outputType == StatOption.Average)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = g.Average(s => s.Heading),
                        Count = g.Count()
                    });
            
            if (outputType == StatOption.Min)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = g.Min(s => s.Heading),
                        Count = g.Count()
                    });
            if (outputType == StatOption.Max)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = g.Max(s => s.Heading),
                        Count = g.Count()
                    });
            // A null standard deviation from the database becomes 0.
            if (outputType== StatOption.StandardDeviation)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = DbFunctions.StandardDeviation(g.Select(s => s.Heading)) ?? 0d,
                        Count = g.Count()
                    });

            var res = await rollObs.ToListAsync();
            if (!res.Any())
                return null;
            var result = res.First();
            // Only Heading is set on the result; UtcTime, DataSourceId and SigmaHeading stay at
            // their defaults.
            return new RollUpObservation<HeadingObs>(new HeadingObs(){Heading = result.Value}, outputType, result.Count);
        }

        /// <summary>
        /// roll receives each Heading paired with its row count, so a count-weighted mean over (10,
        /// 2) and (20, 3) would give (20 + 60) / 5 = 16. DataSourceId and UtcTime come from the
        /// first entry, and an empty input returns null.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<HeadingObs>> typed, Func<IEnumerable<(double Value, int Count)>, double> roll)
        {
            var obs = typed.FirstOrDefault()?.Obs;
            if (obs == null)
                return null;
            var zAve = roll(typed.Select(s => (s.Obs.Heading, s.Count)));
            return new HeadingObs() { DataSourceId = obs.DataSourceId, Heading = zAve, UtcTime = obs.UtcTime };

        }

        /// <summary>
        /// The field argument is not read; every call returns the Heading selector.
        /// </summary>
        public static Expression<Func<HeadingObs, double>> GetExpression(string field)
        {
            return s => s.Heading;
        }
    }
}
