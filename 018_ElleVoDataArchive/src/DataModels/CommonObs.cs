/*
 * Defines five single-value observation types on top of BaseObs: distance, angle, pressure,
 * temperature and integer. Each one converts itself to a core Observation, formats its value for
 * display, and can summarise stored rows. GetRollUpAsync has the database reduce an Entity
 * Framework query to one aggregate value (average, min, max or standard deviation) plus the row
 * count, and wraps both in a RollUpObservation. RollUp then merges several such results by passing
 * their (value, count) pairs to a caller-supplied function. The new observation takes its source
 * id and time from the first result.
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
    /// <summary>
    /// Holds a single distance and an optional sigma. Only Distance takes part in the aggregates;
    /// the sigma is neither aggregated nor copied into roll-up results.
    /// </summary>
    public class DistanceObs : BaseObs
    {
        /// <summary>
        ///     The distance of this observation
        /// </summary>
        public double Distance { get; set; }


        /// <summary>
        ///     The accuracy\sigma of the Distance of this observation
        /// </summary>
        public double? SigmaDistance { get; set; }


        /// <summary>
        /// Delegates to the ToObs extension, so the core Observation's content is whatever that
        /// conversion produces for this type.
        /// </summary>
        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Always shows six decimals using the current culture, e.g. 12.3456789 displays as
            // 12.345679 and 5 as 5.000000.
            return $"{Distance:0.000000}";
        }

        /// <summary>
        /// outputType must be one of the four handled options. Any other value leaves agQuery null
        /// when it reaches ToListAsync. Returns null when the query has no rows.
        /// </summary>
        public static async Task<RollUpObservation<DistanceObs>> GetRollUpAsync(IQueryable<DistanceObs> query, StatOption outputType)
        {
            // Stays null until one of the branches below assigns it.
            IQueryable<QueryDoubleValue> agQuery = null;

            // Note:
            // - the Select and new QueryDoubleValue cant be put into its own method because the where parsing fails

            if (outputType == StatOption.Average)
            {
                // Grouping on the constant 1 puts every row into one group, so the aggregate and
                // Count are computed together in a single database query. An empty source produces
                // no group at all rather than a zero-count group.
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                     Value = g.Average(s => s.Distance),
                     Count = g.Count()
                });
            }
            else if (outputType == StatOption.Min)
            {
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Min(s => s.Distance),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Max)
            {
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Max(s => s.Distance),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // The standard deviation is computed by the database; with a single row the sample
                // deviation comes back null, and that is taken as 0.
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = DbFunctions.StandardDeviation(g.Select(s => s.Distance)) ?? 0,
                    Count = g.Count()
                });
            }

            // Executes the query on the database. Because the key is constant, the list holds at
            // most one element.
            var agData = await agQuery.ToListAsync();

            // No rows means no group, so the caller gets null instead of an observation with a
            // misleading value of 0.
            if (!agData.Any())
            {
                return null;
            }

            // The new observation carries only the aggregate value; DataSourceId and UtcTime stay
            // at their defaults. Count is kept beside it so later merges can weight it, e.g. an
            // average of 2.0 over 3 rows.
            var results = agData.First();            
            return new RollUpObservation<DistanceObs>(new DistanceObs() { Distance = results.Value }, outputType, results.Count);
        }

        /// <summary>
        /// Combines several roll-up results into one observation, and the roll function decides
        /// how. For example, pairs (2.0, 3) and (5.0, 1) under a count-weighted mean give (2*3 +
        /// 5*1) / 4 = 2.75. typed is enumerated twice, here and when the pairs are built, so a lazy
        /// sequence runs twice.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<DistanceObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            // Null both for an empty sequence and for a first entry without an observation, and
            // either case returns null.
            var obs = typed.FirstOrDefault()?.Obs;
            if (obs == null)
            {
                return null;
            }
            // Each pair is the stored value and its row count, in the order typed yields them.
            var val = roll(typed.Select(s => (s.Obs.Distance, s.Count)));
            // DataSourceId and UtcTime come from the first entry only; values on the other entries
            // are ignored.
            return new DistanceObs() { DataSourceId = obs.DataSourceId, Distance = val, UtcTime = obs.UtcTime };
        }
    }


    /// <summary>
    /// Same pattern as DistanceObs, applied to an angle with an optional sigma that is not
    /// aggregated.
    /// </summary>
    public class AngleObs : BaseObs
    {
        /// <summary>
        ///     The Angle of this observation
        /// </summary>
        public double Angle { get; set; }


        /// <summary>
        ///     The accuracy\sigma of the Angle of this observation
        /// </summary>
        public double? SigmaAngle { get; set; }


        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Six fixed decimals with no unit or range adjustment, e.g. 1.5 displays as 1.500000.
            return $"{Angle:0.000000}";
        }

        /// <summary>
        /// Angles are aggregated as plain numbers, so the average is a simple arithmetic mean of
        /// the stored values. outputType must be one of the four handled options.
        /// </summary>
        public static async Task<RollUpObservation<AngleObs>> GetRollUpAsync(IQueryable<AngleObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> agQuery = null;

            // Note:
            // - the Select and new QueryDoubleValue cant be put into its own method because the where parsing fails

            if (outputType == StatOption.Average)
            {
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                     Value = g.Average(s => s.Angle),
                     Count = g.Count()
                });
            }
            else if (outputType == StatOption.Min)
            {
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Min(s => s.Angle),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Max)
            {
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Max(s => s.Angle),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // A single row gives no sample deviation from the database, and the ?? turns that
                // into 0.
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = DbFunctions.StandardDeviation(g.Select(s => s.Angle)) ?? 0,
                    Count = g.Count()
                });
            }

            var agData = await agQuery.ToListAsync();

            // An empty query produces no group, so null is returned.
            if (!agData.Any())
            {
                return null;
            }

            var results = agData.First();            
            // Only Angle is set; the count travels in the RollUpObservation for later weighting.
            return new RollUpObservation<AngleObs>(new AngleObs() { Angle = results.Value }, outputType, results.Count);
        }

        internal static BaseObs RollUp(IEnumerable<RollUpObservation<AngleObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            // Returns null when typed is empty or its first entry has no observation.
            var obs = typed.FirstOrDefault()?.Obs;
            if (obs == null)
            {
                return null;
            }
            var val = roll(typed.Select(s => (s.Obs.Angle, s.Count)));
            // Source id and time are copied from the first entry.
            return new AngleObs() { DataSourceId = obs.DataSourceId, Angle = val, UtcTime = obs.UtcTime };
        }
    }

    /// <summary>
    /// Same pattern as DistanceObs, except that SigmaPressure is non-nullable and defaults to 0. It
    /// plays no part in roll-ups.
    /// </summary>
    public class PressureObs : BaseObs
    {
        /// <summary>
        ///     The Pressure of this observation
        /// </summary>
        public double Pressure { get; set; }


        /// <summary>
        ///     The accuracy\sigma of the Pressure of this observation
        /// </summary>
        public double SigmaPressure { get; set; }


        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            return $"{Pressure:0.000000}";
        }

        /// <summary>
        /// outputType must be Average, Min, Max or StandardDeviation; the query is grouped on a
        /// constant, so the database returns at most one row.
        /// </summary>
        public static async Task<RollUpObservation<PressureObs>> GetRollUpAsync(IQueryable<PressureObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> agQuery = null;

            // Note:
            // - the Select and new QueryDoubleValue cant be put into its own method because the where parsing fails

            if (outputType == StatOption.Average)
            {
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                     Value = g.Average(s => s.Pressure),
                     Count = g.Count()
                });
            }
            else if (outputType == StatOption.Min)
            {
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Min(s => s.Pressure),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Max)
            {
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Max(s => s.Pressure),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = DbFunctions.StandardDeviation(g.Select(s => s.Pressure)) ?? 0,
                    Count = g.Count()
                });
            }

            // A single round trip returns at most one aggregate row.
            var agData = await agQuery.ToListAsync();

            if (!agData.Any())
            {
                return null;
            }

            var results = agData.First();            
            // The result observation has only Pressure set, with the source row count kept
            // alongside.
            return new RollUpObservation<PressureObs>(new PressureObs() { Pressure = results.Value }, outputType, results.Count);
        }

        /// <summary>
        /// roll receives one (Pressure, Count) pair per entry and must return the merged value.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<PressureObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            var obs = typed.FirstOrDefault()?.Obs;
            if (obs == null)
            {
                return null;
            }
            var val = roll(typed.Select(s => (s.Obs.Pressure, s.Count)));
            return new PressureObs() { DataSourceId = obs.DataSourceId, Pressure = val, UtcTime = obs.UtcTime };
        }
    }

    /// <summary>
    /// Same pattern as DistanceObs, with no sigma property at all.
    /// </summary>
    public class TemperatureObs : BaseObs
    {
        /// <summary>
        ///     The Temperature of this observation
        /// </summary>
        public double Temperature { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            return $"{Temperature:0.000000}";
        }

        /// <summary>
        /// outputType must be one of the four handled options, and an empty query returns null.
        /// </summary>
        public static async Task<RollUpObservation<TemperatureObs>> GetRollUpAsync(IQueryable<TemperatureObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> agQuery = null;

            // Note:
            // - the Select and new QueryDoubleValue cant be put into its own method because the where parsing fails

            if (outputType == StatOption.Average)
            {
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                     Value = g.Average(s => s.Temperature),
                     Count = g.Count()
                });
            }
            else if (outputType == StatOption.Min)
            {
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Min(s => s.Temperature),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Max)
            {
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Max(s => s.Temperature),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // With one row the database standard deviation is null and becomes 0 through ??.
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = DbFunctions.StandardDeviation(g.Select(s => s.Temperature)) ?? 0,
                    Count = g.Count()
                });
            }

            var agData = await agQuery.ToListAsync();

            if (!agData.Any())
            {
                return null;
            }

            var results = agData.First();            
            // Only Temperature is set on the new observation; source id and time remain defaults.
            return new RollUpObservation<TemperatureObs>(new TemperatureObs() { Temperature = results.Value }, outputType, results.Count);
        }

        /// <summary>
        /// Returns null for an empty sequence; otherwise the source id and time come from the first
        /// entry.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<TemperatureObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            var obs = typed.FirstOrDefault()?.Obs;
            if (obs == null)
            {
                return null;
            }
            var val = roll(typed.Select(s => (s.Obs.Temperature, s.Count)));
            return new TemperatureObs() { DataSourceId = obs.DataSourceId, Temperature = val, UtcTime = obs.UtcTime };
        }
    }

    /// <summary>
    /// Integer variant of the pattern. The database aggregates feed a double-valued
    /// QueryDoubleValue, and the result is converted back to int.
    /// </summary>
    public class IntegerObs : BaseObs
    {
        /// <summary>
        ///     The value of this observation
        /// </summary>
        public int Value { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Shown as a plain integer with no decimals, formatted by the current culture.
            return $"{Value}";
        }


        /// <summary>
        /// Aggregates run over integers but are carried as doubles, so a fractional average or
        /// deviation exists until the final cast.
        /// </summary>
        public static async Task<RollUpObservation<IntegerObs>> GetRollUpAsync(IQueryable<IntegerObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> agQuery = null;
            
            // Note:
            // - Integer queries dont use the DoubleQueryValue results correctly, thefore the cast to int at the end

            if (outputType == StatOption.Average)
            {
                // The average is computed by the database and returned as a double, e.g. values 1,
                // 2, 2 and 6 give 2.75.
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                     Value = g.Average(s => s.Value),
                     Count = g.Count()
                });
            }
            else if (outputType == StatOption.Min)
            {
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Min(s => s.Value),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.Max)
            {
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = g.Max(s => s.Value),
                    Count = g.Count()
                });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // The deviation of integer values is fractional in general, and a single row
                // yields 0 through ??.
                agQuery = query.GroupBy(s => 1).Select(g => new QueryDoubleValue()
                {
                    Value = DbFunctions.StandardDeviation(g.Select(s => s.Value)) ?? 0,
                    Count = g.Count()
                });
            }

            var agData = await agQuery.ToListAsync();

            if (!agData.Any())
            {
                return null;
            }

            var results = agData.First();
            // The cast truncates toward zero, so an average of 2.75 becomes 2 and -2.75 becomes
            // -2. Standard deviations lose their fraction the same way.
            return new RollUpObservation<IntegerObs>(new IntegerObs() { Value = (int)results.Value }, outputType, results.Count);
        }

        /// <summary>
        /// Integer values are widened to double for roll and the result is rounded back, which
        /// differs from the truncation in GetRollUpAsync.
        /// </summary>
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<IntegerObs>> typed, Func<IEnumerable<(double value, int count)>, double> roll)
        {
            var obs = typed.FirstOrDefault()?.Obs;
            if (obs == null)
            {
                return null;
            }
            // The explicit double cast makes the tuple match the (double value, int count) shape
            // roll expects.
            var val = roll(typed.Select(s => ((double)s.Obs.Value, s.Count)));
            // Math.Round with no mode uses banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
            // Values outside the int range make the unchecked cast yield an unspecified value.
            return new IntegerObs() { DataSourceId = obs.DataSourceId, Value = (int)Math.Round(val, 0), UtcTime = obs.UtcTime };
        }
    }    
}
