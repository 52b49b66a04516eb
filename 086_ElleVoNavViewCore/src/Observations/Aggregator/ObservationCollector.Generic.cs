/*
 * Feeds a typed data source's observations through the inherited decimation strategy and into the
 * registered callback, tallying each outcome in the counters. Subscribe must be called before any
 * observation is received.
 */
using System;
using ElleVo.Common;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.NavViewCore.Observations.Aggregator
{
    public class ObservationCollector<T> : ObservationCollector where T : Observation
    {
        private readonly DataSource<T> obsDataSourceT;

        public ObservationCollector(DataSource<T> obsDataSource, TimeSpan minimumSampleInterval) : base(obsDataSource, minimumSampleInterval)
        {
            obsDataSourceT = obsDataSource;
        }


        public override void Subscribe()
        {
            // Detaching first keeps repeated Subscribe calls from attaching the handler twice.
            obsDataSourceT.NewObservation -= OnNewObservation;
            obsDataSourceT.NewObservation += OnNewObservation;
        }

        public override void Unsubscribe()
        {
            obsDataSourceT.NewObservation -= OnNewObservation;
        }

        private void OnNewObservation(object sender, ObservationEventArgs<T> e)
        {
            // Without a callback the observation counts as Rejected before the strategy is
            // consulted, so its state stays unchanged.
            if (ObservationCallback == null)
            {
                Rejected++;
                return;
            }

            bool accepted = true;
            if (DecimationStrategy != null)
            {
                // Decimation runs before the callback, so a value the callback later rejects still
                // advances the strategy's state.
                accepted = DecimationStrategy.AcceptValue(e.Observation);
            }
            //else accept observation

            if (accepted)
            {
                if (ObservationCallback(e.Observation, DataSource.Id))
                {
                    Accepted++;
                }
                else
                {
                    Rejected++;
                }
            }
            else
            {
                Filtered++;
            }
        }
    }
}
