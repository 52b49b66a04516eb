/*
 * Listens to a typed data source's NewObservation event and runs each observation through a
 * decimation strategy. Kept observations go to the registered callback, while the Accepted,
 * Rejected and Filtered counts are updated. Subscribe must be called before any observation
 * arrives. Trigger passes trigger times into the strategy, which can then release an earlier held
 * observation alongside the current one.
 */
using System;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.DataArchive.Models
{
	class ObservationCollector<T> : ObservationCollector where T : Observation
	{
		private readonly DataSource<T> obsDataSourceT;
		private bool acceptAll;

		public ObservationCollector(DataSource<T> obsDataSource, DecimationStrategyType decimationStrategyType, TimeSpan minimumSampleInterval) : base(obsDataSource)
		{
			obsDataSourceT = obsDataSource;
			DecimationStrategy = ObservationDecimationStrategyFactory<T>.Create(decimationStrategyType, minimumSampleInterval);

			if (typeof(T) == typeof(EventObservation))
				acceptAll = true;
		}

		public IDecimationStrategy<T> DecimationStrategy { get; }

		public override void Subscribe()
		{
			obsDataSourceT.NewObservation += OnNewObservation;
		}

		public override void Unsubscribe()
		{
			obsDataSourceT.NewObservation -= OnNewObservation;
		}

		public override void Trigger(TimeSpan systemTime)
		{
			DecimationStrategy.Trigger(systemTime);
		}

		private void OnNewObservation(object sender, ObservationEventArgs<T> e)
		{
			// Copied to a local so a concurrent RegisterObservationCallback cannot swap it
			// mid-handling; with no callback the observation is counted as rejected.
			var localCallback = observationCallback;
			if (localCallback == null)
			{
				Rejected++;
				return;
			}

			if (DecimationStrategy.AcceptValue(e.Observation, out var previous))
			{
				// A released earlier observation is counted only when accepted; its rejection adds
				// nothing to Rejected.
				if (previous != null && localCallback.OnObservation(previous))
				{
					Accepted++;
				}

				if (localCallback.OnObservation(e.Observation))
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
