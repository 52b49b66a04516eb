/*
 * Wraps a data source, exposing its identity and configuration, and holds the decimation strategy,
 * the single observation callback and the Accepted, Rejected and Filtered counters that subclasses
 * update. The base Subscribe and Unsubscribe do nothing, so a subclass must override them to
 * receive observations.
 */
using System;
using System.ComponentModel;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.MathEx;
using ElleVo.Geodetics.Geoid;
using NetTopologySuite.Geometries;
using System.Collections.Concurrent;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.NavViewCore.Observations.Aggregator
{
    public class ObservationCollector : IObservationCollector
    {
        private readonly DataSource obsDataSource;
        protected Func<Observation, Guid, bool> ObservationCallback;

        public ObservationCollector(DataSource obsDataSource, TimeSpan minimumSampleInterval)
        {
            this.obsDataSource = obsDataSource;

            // A zero or negative interval leaves DecimationStrategy null, which the typed subclass
            // treats as accepting every observation; a positive one buckets observations by
            // SystemTime.
            if (minimumSampleInterval > TimeSpan.Zero)
            {
                DecimationStrategy = new TimeIntervalTrigger<Observation>((o) => o.SystemTime, minimumSampleInterval);
            }
            //else decimationStrategy shall be null
        }

        public Guid Id => obsDataSource.Id;

        public string Name => obsDataSource.Name;

        public string Description => obsDataSource.Description;

        public DataSource DataSource => obsDataSource;

        public XElement Configuration => obsDataSource.ConfigToXElement(nameof(DataSource));

        public IDecimationStrategy<Observation> DecimationStrategy { get; protected set; }

        public int Accepted { get; protected set; }
        public int Rejected { get; protected set; }
        public int Filtered { get; protected set; }

        public virtual void Subscribe()
        {
        }

        public virtual void Unsubscribe()
        {
        }

        public void RegisterObservationCallback(Func<Observation, Guid, bool> callback)
        {
            // Replaces any earlier callback rather than adding to it.
            ObservationCallback = callback;
        }
    }
}
