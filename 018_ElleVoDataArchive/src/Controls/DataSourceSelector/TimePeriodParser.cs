using System;
using System.Collections.Generic;
using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.Controls.DataSourceSelector
{
    // A class that takes a bunch of observation times and figures out where data gaps are based on the resolution
    internal class TimePeriodParser
    {
        private readonly List<ObservationData> _observationTimes;
        private readonly TimeSpan _resolution;
        private readonly string _dataSourceName;

        public TimePeriodParser(List<ObservationData> observations, TimeSpan resolution, string dataSourceName)
        {
            _observationTimes = observations;
            _resolution = resolution;
            _dataSourceName = dataSourceName;
        }

        /// <summary>
        /// Expects observations in ascending time order. A gap greater than the resolution closes
        /// the current period and starts a new one. For example, with a 1 s resolution, times 0, 1,
        /// 2, 10, 11 give periods 0–2 and 10–11. An empty list gives an empty result.
        /// </summary>
        public List<TimePeriod> GetTimePeriods()
        {
            var observationPeriods = new List<TimePeriod>();

            // DateTime.MinValue marks "no period open".
            var tempStart = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
            var prev = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);

            foreach (var observation in _observationTimes)
            {
                if (tempStart > DateTime.MinValue)
                {
                    // Check for break.  If previous value, log and start a new
                    if ((DateTime.SpecifyKind(observation.UtcTime, DateTimeKind.Utc) - prev) > _resolution)
                    {
                        // Lets not show a 0 time TimeLine rectangle just because there is 1 sample ever (second DV obs, or first SD obs).
                        // The second condition here makes it so when you have one sample of something, you still get a 1 second wide rectangle.
                        // Users could be missing data if we don't put in this hack.
                        DateTime endTime = prev > tempStart ? prev : tempStart + TimeSpan.FromSeconds(1);
                        // The closing period takes its display text from the observation after the
                        // gap, not from one inside the period.
                        observationPeriods.Add(new TimePeriod(tempStart, endTime, _dataSourceName, observation.DisplayText));
                        // The observation after the gap opens the next period.
                        tempStart = DateTime.SpecifyKind(observation.UtcTime, DateTimeKind.Utc);
                    }
                }
                else
                {
                    tempStart = DateTime.SpecifyKind(observation.UtcTime, DateTimeKind.Utc);
                }

                prev = observation.UtcTime;
            }

            // Flush remaining values
            if (tempStart > DateTime.MinValue)
            {
                // The final period has no display text. If it holds one sample, start and end are
                // equal and it has zero width, unlike the periods closed above.
                observationPeriods.Add(new TimePeriod(tempStart, prev, _dataSourceName, null));
            }

            return observationPeriods;
        }
    }
}
