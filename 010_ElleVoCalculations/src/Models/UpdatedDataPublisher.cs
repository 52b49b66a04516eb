/*
 * Holds the most recent observation and publishes it to a given data source only when its
 * SystemTime is later than that of the last one published.
 */
using System;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    internal class UpdatedDataPublisher<T> where T:Observation
    {
        TimeSpan lastProcessedObs = TimeSpan.Zero;

        public UpdatedDataPublisher()
        {
        }

        public T Latest { get; private set; }

        public void SetData(T observation)
        {
            Latest = observation;
        }

        public void PublishIfNew(DataSource<T> dataSourceToPublish)
        {
            T val = Latest;
            // Only publish observations newer than the last one published.
            if ((val != null) && (val.SystemTime > lastProcessedObs))
            {
                dataSourceToPublish.Publish(val);
                // Recording the published time makes repeated calls with the same Latest
                // observation publish nothing.
                lastProcessedObs = val.SystemTime;
            }
        }
    }
}
