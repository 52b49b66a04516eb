/*
 * Pairs a live lever-arm position in a local engineering frame (CRS 1) with a fixed guidance
 * point's geographic position (CRS 2). Each incoming lever-arm observation raises Updated with
 * both positions, provided the guidance point currently has a valid 2D position. ApplyConfig
 * resolves the lever-arm source and the guidance point from ids, and GetConfig reads those ids
 * back. Separately, the object owns a parent DataSource with seven child sources, and the
 * calculation publishes inputs, transformed results and residuals to them through the Publish
 * methods. Cleanup detaches the observer and is meant to run before the object is dropped.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics.Extensions;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using IGuidanceObjectService = ElleVo.NavViewCore.Guidance.IGuidanceObjectService;

namespace ElleVo.RelativePosition.Models
{
    /// <summary>
    /// Carries one matched pair: the CRS 1 observation time, the local lever-arm coordinate and the
    /// guidance point's geographic coordinate at that moment.
    /// </summary>
    internal class ReferencePointLocalEventArgs : EventArgs
    {
        public ReferencePointLocalEventArgs(DateTime utcTime, Engineering3D crs1, Geographic3D crs2)
        {
            UtcTime = utcTime;
            Crs1 = crs1;
            Crs2 = crs2;
        }

        public DateTime UtcTime { get; private set; }

        public Engineering3D Crs1 { get; private set; }

        public Geographic3D Crs2 { get; private set; }
    }

    internal class RigidTransformLocalReference : IUniqueName
    {        
        /// <summary>
        /// Its callback is the only trigger for Updated. It fires only once ApplyConfig has pointed
        /// it at a source.
        /// </summary>
        private readonly ObservationObserverEx<LeverArmObservation> crs1LeverArmObserver;
        /// <summary>
        /// Stays null until ApplyConfig finds a matching point. While it is null, no Updated events
        /// are raised.
        /// </summary>
        private IGuidancePoint crs2ReferenceGuidancePoint;
        /// <summary>
        /// The suffixes follow the display names: A echoes the CRS 1 input, B the CRS 2 input, C
        /// the result mapped from CRS 1 into CRS 2, plus the residual. Each one is fed only by its
        /// matching Publish method.
        /// </summary>
        private readonly DataSource<LeverArmObservation> leverArmDataSourceA;
        private readonly DataSource<Geographic2DObservation> geographic2DDataSourceB;
        private readonly DataSource<ElevationObservation> elevationDataSourceB;
        private readonly DataSource<Geographic2DObservation> geographic2DDataSourceC;
        private readonly DataSource<ElevationObservation> elevationDataSourceC;
        private readonly DataSource<LeverArmObservation> leverArmDataSourceC;
        private readonly DataSource<DistanceAngleObservation> residualDataSource;        

        public RigidTransformLocalReference(Guid id)
        {
            Id = id;
            Name = "Target";
            Description = string.Empty;
            crs1LeverArmObserver = new ObservationObserverEx<LeverArmObservation>(OnCrs1LeverArmObservation);
            // The parent must exist before the child sources below can be added to it.
            DataSource = DataSourceFactory.Create(this);
            leverArmDataSourceA = DataSource.AddChild<LeverArmObservation>("LeverArmObservationA", "Lever Arm (CRS 1)");
            geographic2DDataSourceB = DataSource.AddChild<Geographic2DObservation>("Geographic2DObservationB", "Geographic2D (CRS 2)");
            elevationDataSourceB = DataSource.AddChild<ElevationObservation>("ElevationObservationB", "Elevation (CRS 2)");
            geographic2DDataSourceC = DataSource.AddChild<Geographic2DObservation>("Geographic2DObservationC", "Geographic2D (CRS 1 => 2)");
            elevationDataSourceC = DataSource.AddChild<ElevationObservation>("ElevationObservationC", "Elevation (CRS  1 => 2)");
            leverArmDataSourceC = DataSource.AddChild<LeverArmObservation>("LeverArmObservationC", "Lever Arm (CRS 1 => 2)");
            residualDataSource = DataSource.AddChild<DistanceAngleObservation>("DistanceAngleObservationResidual", "Residual");
        }

        /// <summary>
        /// Chains to the id constructor so the observer and child sources exist before ApplyConfig
        /// assigns sources to them.
        /// </summary>
        public RigidTransformLocalReference(RigidTransformLocalReferenceConfig config) : this(config.Id)
        {
            ApplyConfig(config);
        }
        public Guid Id { get; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DataSource DataSource { get; private set; }
                
        public event EventHandler<ReferencePointLocalEventArgs> Updated;
        
        /// <summary>
        /// The guidance point's position is read again on every observation, so a point edited
        /// between observations is picked up on the next one.
        /// </summary>
        private void OnCrs1LeverArmObservation(object sender, LeverArmObservation obs)
        {
            if (obs == null) return;

            Geographic3D crs2Geo3D = GetCrs2ReferenceGeographic3D();
            // Only the horizontal part is checked. An unset elevation still lets the event
            // through.
            if (!crs2Geo3D.Is2DValid) return;

            Updated?.Invoke(this, new ReferencePointLocalEventArgs(obs.UtcTime, obs.LeverArm, crs2Geo3D));
        }

        public void ApplyConfig(RigidTransformLocalReferenceConfig config)
        {
            Name = config.Name;
            Description = config.Description;
            crs1LeverArmObserver.DataSource = RealTimeObservationService.FindDataSource<LeverArmObservation>(config.Crs1ReferenceId);
            // Resolved once here. If no point has this id, the field becomes null and events stop
            // until a later ApplyConfig finds one.
            crs2ReferenceGuidancePoint = FindGuidancePoint(config.Crs2ReferenceId);
        }

        public RigidTransformLocalReferenceConfig GetConfig()
        {
            return new RigidTransformLocalReferenceConfig(Id)
            {
                Name = Name,
                Description = Description,
                Crs1ReferenceId = crs1LeverArmObserver.DataSource.Id,
                Crs2ReferenceId = crs2ReferenceGuidancePoint?.Id ?? Guid.Empty
            };
        }

        public void PublishCrs1(LeverArmObservation obs)
        {
            leverArmDataSourceA.Publish(obs);
        }

        public void PublishCrs2(Geographic2DObservation obs)
        {
            geographic2DDataSourceB.Publish(obs);
        }

        public void PublishCrs2(ElevationObservation obs)
        {
            elevationDataSourceB.Publish(obs);
        }

        public void PublishTransformedResult(Geographic2DObservation obs)
        {
            geographic2DDataSourceC.Publish(obs);
        }

        public void PublishTransformedResult(ElevationObservation obs)
        {
            elevationDataSourceC.Publish(obs);
        }

        public void PublishTransformedResult(LeverArmObservation obs)
        {
            leverArmDataSourceC.Publish(obs);
        }

        public void PublishResidual(DistanceAngleObservation obs)
        {
            residualDataSource.Publish(obs);
        }

        private Geographic3D GetCrs2ReferenceGeographic3D()
        {
            // Combines the stored 2D position with the point's elevation. The null check yields
            // Geographic3D.Invalid when no point is assigned.
            return crs2ReferenceGuidancePoint?.Geographic2D.Geographic2D.ToGeographic3D(crs2ReferenceGuidancePoint.Elevation) ?? Geographic3D.Invalid;
        }

        /// <summary>
        /// A null id returns null at once. Any other id, Guid.Empty included, triggers a linear
        /// search over all guidance objects, and the first IGuidancePoint with that id is returned.
        /// </summary>
        public static IGuidancePoint FindGuidancePoint(Guid? id)
        {
            if (id == null) return null;

            IGuidanceObjectService guidancePoint = IoC.Get<IGuidanceObjectService>();
            return guidancePoint.AllItems.OfType<IGuidancePoint>().FirstOrDefault(i => i.Id == id);
        }

        public void Cleanup()
        {
            // Pointing the observer at the None source stops further callbacks, which also stops
            // Updated.
            if (crs1LeverArmObserver != null) crs1LeverArmObserver.DataSource = DataSource<LeverArmObservation>.None;
        }
    }
}
