/*
 * Keeps a shared latest-value snapshot of observations for each data source. Each
 * SnapShotObservationCollector<T> hooks one typed source's NewObservation event and writes every
 * matching observation into a shared dictionary, replacing the earlier value for that sender.
 * SnapShotObservationCollectors subscribes or unsubscribes a whole group at once.
 * SnapShotObservationCollectorReader copies the dictionary into an array, so a reader walks a
 * fixed view while the collectors keep writing.
 */
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;
using ElleVo.DataArchive.QuickFix.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.DataArchive.Query.Models
{
    #region DataSourceDataCache

    public class ObservationSnapshotCache: ConcurrentDictionary<DataSource, Observation>
        
    {

    }

    public class SnapShotObservationCollectors : List<ISnapShotObservationCollector>
    {
        public void Subscribe()
        {
            foreach (var observer in this)
            {
                observer.Subscribe();
            }
        }

        public void UnSubscribe()
        {
            foreach (var observer in this)
            {
                observer.Unsubscribe();
            }
        }
    }

    public class SnapShotObservationCollectorReader : IDisposable
    {
        public SnapShotObservationCollectorReader(ObservationSnapshotCache cache)
        {
            // ToArray on a ConcurrentDictionary takes a point-in-time copy, so writes that
            // collectors make later do not appear in Cache.
            this.Cache = cache.ToArray();
        }

        public Boolean Any()
        {
            return Cache.Any();
        }

        public IEnumerable<KeyValuePair<DataSource, Observation>> Cache
        {
            get; private set;
        }

        public void Dispose()
        {
        }
    }

    #endregion

    #region SnapShotObservationCollector

    public class SnapShotObservationCollector<T> : ISnapShotObservationCollector where T : Observation
    {
        private readonly NavViewCore.Observations.DataSource<T> dataSource;

        private readonly ConcurrentDictionary<DataSource, Observation> cache;

        public SnapShotObservationCollector(
            NavViewCore.Observations.DataSource<T> dataSource,
            ConcurrentDictionary<DataSource, Observation> cache)
        {
            this.dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
            this.cache = cache ?? throw new ArgumentNullException(nameof(cache));
        }

        public void Subscribe()
        {
            this.dataSource.NewObservation += OnNewObservation;
        }

        public void Unsubscribe()
        {
            this.dataSource.NewObservation -= OnNewObservation;
        }

        private void OnNewObservation(object sender, ObservationEventArgs<T> e)
        {
            // Both type tests must pass. An event whose sender is not a DataSource, or whose
            // observation is not a T, is dropped without touching the cache.
            if (sender is NavViewCore.Observations.DataSource mySender && e.Observation is T myObservation)
            {
                // Indexer assignment overwrites any earlier entry, so the cache holds only the
                // newest observation per sender.
                cache[mySender] = myObservation;
            }
        }
    }

    #endregion

}
