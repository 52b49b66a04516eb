/*
 * Represents a horizontal velocity with X and Y components, optional sigmas and an
 * IsWorldReference flag, and summarizes sets of these records. GetRollUpAsync runs one grouped
 * database query that returns the selected statistic for X in Value and for Y in Value1, plus the
 * row count. RollUp folds several of those results together in memory with the caller-supplied
 * function, once per component. GetCoreObs hands a single observation to core code through the
 * ToObs extension.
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
    public class VelocityHorizontalObs: BaseObs
    {
        /// <summary>
        /// Parameters X and Y share names with the properties, so the this. prefix is needed to
        /// assign the properties rather than the parameters.
        /// </summary>
        public VelocityHorizontalObs(DateTime utcTime, bool isWorldReference, double X, double Y, double? sigmaX, double? sigmaY)
        {
            UtcTime = utcTime;
            IsWorldReference = isWorldReference;
            this.X = X;
            this.Y = Y;
            SigmaX = sigmaX;
            SigmaY = sigmaY;
        }

        public VelocityHorizontalObs()
        {
        }

        public bool IsWorldReference { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double? SigmaX { get; set; }
        public double? SigmaY { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Example: X 0.25 and Y -1 render as "0.250000 -1.000000".
            return $"{X:0.000000} {Y:0.000000}";
        }

        /// <summary>
        /// All rows fall into the single group keyed by 1, so one row comes back with both
        /// statistics and the count. With no rows there is no group, and null is returned.
        /// </summary>
        public static async Task<RollUpObservation<VelocityHorizontalObs>> GetRollUpAsync(IQueryable<VelocityHorizontalObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> rollObs = null;
            if (outputType == StatOption.Average)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = g.Average(s => s.X), Value1 = g.Average(s => s.Y),
                        Count = g.Count()
                    });
            
            if (outputType == StatOption.Min)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = g.Min(s => s.X), Value1 = g.Min(s => s.Y),
                        Count = g.Count()
                    });
            if (outputType == StatOption.Max)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = g.Max(s => s.X), Value1 = g.Max(s => s.Y),
                        Count = g.Count()
                    });
            // A null standard deviation for either component becomes 0.
            if (outputType== StatOption.StandardDeviation)
                rollObs = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue()
                    {
                        Value = DbFunctions.StandardDeviation(g.Select(s => s.X)) ?? 0d,
                        Value1 = DbFunctions.StandardDeviation(g.Select(s => s.Y)) ?? 0d,
                        Count = g.Count()
                    });

            var res = await rollObs.ToListAsync();
            if (!res.Any())
                return null;
            var result = res.First();
            // IsWorldReference is not part of the aggregate and stays false on the result, as do
            // UtcTime, DataSourceId and both sigmas.
            return new RollUpObservation<VelocityHorizontalObs>(
                new VelocityHorizontalObs(){X = result.Value, Y = result.Value1},
                outputType, result.Count);
        }

        /// <summary>
        /// X and Y are rolled separately with the same per-entry counts. DataSourceId and UtcTime
        /// come from the first entry, IsWorldReference is left false, and an empty sequence yields
        /// null.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<VelocityHorizontalObs>> typed, Func<IEnumerable<(double Value, int Count)>, double> roll)
        {
            var obs = typed.FirstOrDefault()?.Obs;
            if (obs == null)
                return null;
            var zAve = roll(typed.Select(s => (s.Obs.X, s.Count)));
            var z1Ave = roll(typed.Select(s => (s.Obs.Y, s.Count)));
            return new VelocityHorizontalObs() { DataSourceId = obs.DataSourceId,X = zAve,Y = z1Ave,UtcTime = obs.UtcTime};

        }

    }
}
