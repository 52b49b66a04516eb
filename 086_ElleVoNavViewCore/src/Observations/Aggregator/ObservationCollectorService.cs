/*
 * Wraps each data source in an observation collector and drives subscription for all of them
 * together. When the source's runtime type implements the generic observation publisher interface,
 * a collector closed over that observation type is created by reflection; otherwise a plain
 * collector is used. Collectors are built once in the constructor and are subscribed only inside
 * RegisterObservationCallback, right after each receives the callback. Dispose unsubscribes every
 * collector.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore.Observations.Aggregator
{
    public class ObservationCollectorService : IDisposable
    {
        readonly List<ObservationCollector> dataCollectors;
        public ObservationCollectorService(IEnumerable<DataSource> dataSources, TimeSpan minimumSampleInterval)
        {
            dataCollectors = new List<ObservationCollector>();

            foreach (var dataSource in dataSources)
            {
                // Only the first matching closed interface is used, so a source publishing several
                // observation types gets one typed collector.
                var typeDef = dataSource.GetType().GetInterfaces().FirstOrDefault(i =>
                    i.IsGenericType &&
                    i.GetGenericTypeDefinition() == typeof(IObservationPublisher<>));

                if (typeDef != null)
                {
                    var observationType = typeDef.GenericTypeArguments[0];
                    // The generic collector needs a public constructor taking the source and the
                    // interval, and must derive from ObservationCollector or the cast throws.
                    var collector = (ObservationCollector)Activator.CreateInstance(
                        typeof(ObservationCollector<>).MakeGenericType(observationType),
                        dataSource, minimumSampleInterval);
                    dataCollectors.Add(collector);
                }
                else
                {
                    dataCollectors.Add(new ObservationCollector(dataSource, minimumSampleInterval));
                }
            }
        }

        public IEnumerable<DataSource> DataSources => dataCollectors.Select(i => i.DataSource);

        public void RegisterObservationCallback(Func<Observation,Guid,bool> callback)
        {
            dataCollectors.ForEach(dc =>
            {
                dc.RegisterObservationCallback(callback);
                dc.Subscribe();
            });
        }

        public void Dispose()
        {
            dataCollectors.ForEach(dc => dc.Unsubscribe());
        }
    }
}
