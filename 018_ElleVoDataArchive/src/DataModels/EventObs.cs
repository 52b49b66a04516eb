/*
 * Holds an event observation with a position, a station and an integer count, and builds its
 * summary statistics. GetRollUpAsync reduces a whole query to one average, minimum, maximum or
 * standard deviation for latitude, longitude, station and count, plus the row total, in a single
 * grouped database query. RollUp merges several such results through a function the caller
 * supplies for the three position fields, while the count, source and time come from the first
 * result.
 */
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Expressions;

namespace ElleVo.DataArchive.DataModels
{
    public class EventObs : BaseObs
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int? CrsCode { get; set; }
        public double Station { get; set; }
        public int Count { get; set; }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }
        public override string GetDisplayText()
        {
            // Count comes first, then latitude and longitude to six decimals and station to three,
            // e.g. "4 51.500000,-0.120000,12.345".
            return $"{Count} {Latitude:F6},{Longitude:F6},{Station:F3}";
        }

        public static async Task<RollUpObservation<EventObs>> GetRollUpAsync(IQueryable<EventObs> query, StatOption outputType)
        {
            IQueryable<QueryDoubleValue> values = null;
            if (outputType == StatOption.Average)
            {
                // Grouping on the constant 1 makes one group of all rows, so each aggregate spans
                // the whole query; every branch follows this pattern, with Value to Value3 holding
                // latitude, longitude, station and count in that order.
                values = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue
                    {
                        Value = g.Average(s => s.Latitude),
                        Value1 = g.Average(s => s.Longitude),
                        Value2 = g.Average(s => s.Station),
                        Value3 = g.Average(s => s.Count),
                        Count = g.Count()
                    });
            }
            else if (outputType == StatOption.Min)
            {
                values = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue
                    {
                        Value = g.Min(s => s.Latitude),
                        Value1 = g.Min(s => s.Longitude),
                        Value2 = g.Min(s => s.Station),
                        Value3 = g.Min(s => s.Count),
                        Count = g.Count()
                    });
            }
            else if (outputType == StatOption.Max)
            {
                values = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue
                    {
                        Value = g.Max(s => s.Latitude),
                        Value1 = g.Max(s => s.Longitude),
                        Value2 = g.Max(s => s.Station),
                        Value3 = g.Max(s => s.Count),
                        Count = g.Count()
                    });
            }
            else if (outputType == StatOption.StandardDeviation)
            {
                // When the provider returns no standard deviation, as for a single row, the
                // fallback turns it into 0.
                values = query.GroupBy(s => 1)
                    .Select(g => new QueryDoubleValue
                    {
                        Value = DbFunctions.StandardDeviation(g.Select(s => s.Latitude)) ?? 0.0,
                        Value1 = DbFunctions.StandardDeviation(g.Select(s => s.Longitude)) ?? 0.0,
                        Value2 = DbFunctions.StandardDeviation(g.Select(s => s.Station)) ?? 0.0,
                        Value3 = DbFunctions.StandardDeviation(g.Select(s => s.Count)) ?? 0.0,
                        Count = g.Count()
                    });
            }
            // With no rows there is no group, so the list is empty and the method returns null.
            var results = await values.ToListAsync() ?? new List<QueryDoubleValue>();
            if (!results.Any())
            {
                return null;
            }
            var obs = results.First();
            // Value3 is a double, so the cast truncates, e.g. an average count of 2.7 becomes 2.
            return new RollUpObservation<EventObs>(new EventObs
            {
                Latitude = obs.Value,
                Longitude = obs.Value1,
                Station = obs.Value2,
                Count = (int)obs.Value3
            }, outputType, obs.Count);
        }
        internal static BaseObs RollUp(IEnumerable<RollUpObservation<EventObs>> typed, Func<IEnumerable<(double, int)>,double> roll)
        {
            var firstEvent = typed.FirstOrDefault()?.Obs;
            if( firstEvent == null )
            {
                return null;
            }
            // Each field passes its values, paired with their row counts, to roll; Count does not
            // go through roll and is copied from the first result below.
            var Latitude = roll(typed.Select(s => (s.Obs.Latitude, s.Count)));
            var Longitude = roll(typed.Select(s => (s.Obs.Longitude, s.Count)));
            var Station = roll(typed.Select(s => (s.Obs.Station, s.Count)));
			return new EventObs
			{
				DataSourceId = firstEvent.DataSourceId,
				Latitude = Latitude,
				Longitude = Longitude,
				Station = Station,
				Count = firstEvent.Count,
				UtcTime = firstEvent.UtcTime
			};
        }
    }
}
