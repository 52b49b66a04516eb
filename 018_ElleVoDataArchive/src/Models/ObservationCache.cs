/*
 * A thread-safe first-in first-out buffer of observations paired with their data source: producers
 * call Add, and a consumer drains it with GetNext until that returns false.
 */
using ElleVo.DataArchive.DataModels;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Concurrent;
using DataSource = ElleVo.DataArchive.DataModels.DataSource;

namespace ElleVo.DataArchive.Models
{
    public class ObservationCache<T> where T : Observation
    {
        private ConcurrentQueue<Tuple<DataSource, T>> observations;

        public ObservationCache()
        {
            observations = new ConcurrentQueue<Tuple<DataSource, T>>();
        }

        public void Add(DataSource dataSource, T observation)
        {
            observations.Enqueue(Tuple.Create(dataSource, observation));
        }

        /// <summary>
        /// Returns false with value null when the queue is empty. Count is only a snapshot, so
        /// checking it first does not guarantee an item.
        /// </summary>
        public bool GetNext(out Tuple<DataSource, T> value)
        {
            return observations.TryDequeue(out value);
        }

        public int Count => observations.Count;
    }
}
