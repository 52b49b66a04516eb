/*
 * Builds one collector per data source and fans trigger times out to all of them. Sources that
 * implement IObservationPublisher<T> get a typed ObservationCollector<T>, created by reflection
 * and subscribed at once. Other sources get a base collector that never receives observations.
 * Callbacks are registered per data source afterwards. An optional trigger source, set with
 * WithDataSourceTrigger, calls Trigger with each received observation's system time, and Dispose
 * releases the trigger and unsubscribes every collector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Events;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.DataArchive.Models
{
	public class ObservationCollectorService : IDisposable
	{
		private readonly List<ObservationCollector> dataCollectors;
		private ObservationTrigger observationTrigger;

		public static IEnumerable<Tuple<DecimationStrategyType, string, string>> DecimationStrategyTypes
		{
			get
			{
				yield return Tuple.Create(DecimationStrategyType.None, "None", "Record all observations");
				yield return Tuple.Create(DecimationStrategyType.MinInterval, "Minimum Interval", "Record with minimum time between successive observations");
				// Only this list offers Bookend; the remote list below stops at MinInterval.
				yield return Tuple.Create(DecimationStrategyType.Bookend, "With Event", "Record the observation BEFORE and AFTER a trigger along with a minimum time between successive observations");
			}
		}

		public static IEnumerable<Tuple<DecimationStrategyType, string, string>> RemoteDecimationStrategyTypes
		{
			get
			{
				yield return Tuple.Create(DecimationStrategyType.None, "None", "Record all observations");
				yield return Tuple.Create(DecimationStrategyType.MinInterval, "Minimum Interval", "Record with minimum time between successive observations");
			}
		}

		public ObservationCollectorService(IEnumerable<DataSource> dataSources, DecimationStrategyType decimationStrategyType, TimeSpan minimumSampleInterval)
		{
			dataCollectors = new List<ObservationCollector>();

			foreach (var dataSource in dataSources)
			{
				// Takes the first closed IObservationPublisher<> interface found, and its type
				// argument becomes T, so a source that publishes several observation types is
				// collected for only one of them.
				var generic = dataSource.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IObservationPublisher<>));
				if (generic != null)
				{
					var observationType = generic.GenericTypeArguments[0];
					// The arguments must match the ObservationCollector<T>(DataSource<T>,
					// DecimationStrategyType, TimeSpan) constructor, otherwise CreateInstance
					// throws at runtime.
					var obsAccessor = (ObservationCollector)Activator.CreateInstance(typeof(ObservationCollector<>).MakeGenericType(observationType), dataSource, decimationStrategyType, minimumSampleInterval);
					obsAccessor.Subscribe();
					dataCollectors.Add(obsAccessor);
					continue;
				}

				dataCollectors.Add(new ObservationCollector(dataSource));
			}
		}

		public ObservationCollectorService WithDataSourceTrigger(DataSource dataSource)
		{
			observationTrigger = ObservationTrigger.MakeForGeneric(dataSource);
			observationTrigger.ObservationReceived += OnTriggerObservation;
			return this;
		}

		private void OnTriggerObservation(object sender, ObservationEventArgs<Observation> e)
		{
			Trigger(e.Observation.SystemTime);
		}

		public IEnumerable<DataSource> DataSources
		{
			get
			{
				var items = new List<DataSource>(dataCollectors.Count);
				dataCollectors.ForEach(dc => items.Add(dc.DataSource));
				return items;
			}
		}

		public IEnumerable<IObservationCollector> DataCollectors => dataCollectors;

		public void RegisterObservationCallback(DataSource obsDataSource, IObservationCallback callback)
		{
			// Matches collectors by data source reference; First throws InvalidOperationException
			// when the source was not among those passed to the constructor.
			var dc = dataCollectors.First(i => i.DataSource == obsDataSource);
			dc.RegisterObservationCallback(callback);
		}

		public void Trigger(TimeSpan systemTime)
		{
			dataCollectors.ForEach(dc => dc.Trigger(systemTime));
		}

		public void Dispose()
		{
			observationTrigger?.Dispose();

			foreach (var dataCollector in dataCollectors)
			{
				dataCollector.Unsubscribe();
			}
		}
	}
}
