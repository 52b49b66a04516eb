/*
 * Pairs two live Geographic2D streams. Observations from the CRS 2 source only refresh a cached
 * reference position. Each valid CRS 1 observation raises Updated with that position and the
 * latest valid CRS 2 position. Nothing is raised until at least one valid CRS 2 observation has
 * arrived. The object also owns a parent DataSource whose four child sources receive CRS 1 and CRS
 * 2 inputs, the transformed result and the residual through the Publish methods. ApplyConfig and
 * GetConfig map the two source ids to the observers and back, and Cleanup detaches both observers.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.RelativePosition.Models
{
    /// <summary>
    /// Holds one pairing: the CRS 1 observation time, the CRS 1 position and the CRS 2 position
    /// held at that moment.
    /// </summary>
    internal class ReferencePointEventArgs : EventArgs
    {
        public ReferencePointEventArgs(DateTime utcTime, Geographic2D crs1, Geographic2D crs2)
        {
            UtcTime = utcTime;
            Crs1 = crs1;
            Crs2 = crs2;
        }

        public DateTime UtcTime { get; private set; }

        public Geographic2D Crs1 { get; private set; }

        public Geographic2D Crs2 { get; private set; }
    }

    internal class RigidTransformReference : IUniqueName
    {
        private readonly ObservationObserverEx<Geographic2DObservation> crs1Geographic2DObserver;
        private readonly ObservationObserverEx<Geographic2DObservation> crs2Geographic2DObserver;
        private readonly DataSource<Geographic2DObservation> geographic2DataSourceA;
        private readonly DataSource<Geographic2DObservation> geographic2DataSourceB;
        private readonly DataSource<Geographic2DObservation> geographic2DataSourceC;
        private readonly DataSource<DistanceAngleObservation> residualDataSource;        
        /// <summary>
        /// The last valid CRS 2 position. It is null until the first one arrives, and ApplyConfig
        /// does not clear it, so a value from a previous source stays in use until the new source
        /// delivers one.
        /// </summary>
        private Geographic2D referenceGeo2D;

        public RigidTransformReference(Guid id)
        {
            Id = id;
            Name = "Target";
            Description = string.Empty;
            // Both observers start without a source; ApplyConfig assigns them.
            crs1Geographic2DObserver = new ObservationObserverEx<Geographic2DObservation>(OnCrs1Geographic2DObservation);
            crs2Geographic2DObserver = new ObservationObserverEx<Geographic2DObservation>(OnCrs2Geographic2DObservation);
            DataSource = DataSourceFactory.Create(this);
            geographic2DataSourceA = DataSource.AddChild<Geographic2DObservation>("Geographic2DObservationA", "Geographic2D (CRS 1)");
            geographic2DataSourceB = DataSource.AddChild<Geographic2DObservation>("Geographic2DObservationB", "Geographic2D (CRS 2)");
            geographic2DataSourceC = DataSource.AddChild<Geographic2DObservation>("Geographic2DObservationC", "Geographic2D (CRS 1 => 2)");            
            residualDataSource = DataSource.AddChild<DistanceAngleObservation>("DistanceAngleObservationResidual", "Residual");
        }

        public RigidTransformReference(RigidTransformReferenceConfig config) : this(config.Id)
        {
            ApplyConfig(config);
        }
        public Guid Id { get; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DataSource DataSource { get; private set; }



        public event EventHandler<ReferencePointEventArgs> Updated;
        
        /// <summary>
        /// Pairing follows arrival order, not timestamps. The event carries the CRS 1 time even
        /// when the cached CRS 2 position came from an earlier observation.
        /// </summary>
        private void OnCrs1Geographic2DObservation(object sender, Geographic2DObservation obs)
        {
            if (obs == null || !obs.Geographic2D.IsValid) return;
            // With no valid reference cached yet, CRS 1 observations are dropped rather than
            // queued.
            if (referenceGeo2D == null || !referenceGeo2D.IsValid) return;

            Updated?.Invoke(this, new ReferencePointEventArgs(obs.UtcTime, obs.Geographic2D, referenceGeo2D));
        }

        /// <summary>
        /// Raises no event of its own; it only refreshes the value used by the CRS 1 handler.
        /// </summary>
        private void OnCrs2Geographic2DObservation(object sender, Geographic2DObservation obs)
        {
            // An invalid observation is ignored, so the previous reference position stays in
            // effect.
            if (obs == null || !obs.Geographic2D.IsValid) return;
            referenceGeo2D = obs.Geographic2D;
        }

        public void ApplyConfig(RigidTransformReferenceConfig config)
        {
            Name = config.Name;
            Description = config.Description;
            // Both sources are replaced together, each looked up by its configured id.
            crs1Geographic2DObserver.DataSource = RealTimeObservationService.FindDataSource<Geographic2DObservation>(config.Crs1ReferenceId);
            crs2Geographic2DObserver.DataSource = RealTimeObservationService.FindDataSource<Geographic2DObservation>(config.Crs2ReferenceId);
        }

        /// <summary>
        /// The ids are read back from the observers' current sources, not from the config last
        /// applied.
        /// </summary>
        public RigidTransformReferenceConfig GetConfig()
        {
            return new RigidTransformReferenceConfig(Id)
            {
                Name = Name,
                Description = Description,
                Crs1ReferenceId = crs1Geographic2DObserver.DataSource.Id,
                Crs2ReferenceId = crs2Geographic2DObserver.DataSource.Id
            };
        }

        public void PublishCrs1(Geographic2DObservation obs)
        {
            geographic2DataSourceA.Publish(obs);
        }

        public void PublishCrs2(Geographic2DObservation obs)
        {
            geographic2DataSourceB.Publish(obs);
        }

        public void PublishTransformedResult(Geographic2DObservation obs)
        {
            geographic2DataSourceC.Publish(obs);
        }

        public void PublishResidual(DistanceAngleObservation obs)
        {
            residualDataSource.Publish(obs);
        }

        public void Cleanup()
        {
            // Moving both observers to the None source stops all further callbacks, so Updated is
            // no longer raised.
            if (crs1Geographic2DObserver != null) crs1Geographic2DObserver.DataSource = DataSource<Geographic2DObservation>.None;
            if (crs2Geographic2DObserver != null) crs2Geographic2DObserver.DataSource = DataSource<Geographic2DObservation>.None;
        }

    }
}
