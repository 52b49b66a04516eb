/*
 * Binds a region configuration to a geometry provider and exposes the provider's 2D prepared
 * geometry and last update time. The region re-raises the provider's GeometryUpdated event with
 * itself as sender, so listeners see the region rather than the provider. On reconfiguration or
 * disposal the old provider is unsubscribed before it is disposed, and UpdateConfig builds a
 * replacement through GeometryProviderFactory.
 */
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Prepared;
using System;

namespace ElleVo.WatchRegions.Models
{
    class Region : IDisposable
    {

        private IGeometryProvider geometryProvider=null;

        public Region(RegionConfig config, IGeometryProvider geometryProvider)
        {
            this.Config = config;
            this.geometryProvider = geometryProvider;

            // Subscribing here means the provider holds a reference to this region until Dispose
            // or UpdateConfig removes the handler.
            this.geometryProvider.GeometryUpdated += this.OnGeometryUpdated;
        }


        public event EventHandler<EventArgs> GeometryUpdated;

        private void OnGeometryUpdated(object sender, EventArgs e)
        {
            GeometryUpdated?.Invoke(this, EventArgs.Empty);
        }

        public DateTime LatestUpdate => geometryProvider.LatestUpdate;

        public void UpdateConfig(RegionConfig config, NavViewCore.Guidance.IGuidanceObjectService guidanceObjectService, Guidance.Models.IGuidanceServiceEx guidanceService)
        {
            this.Config = config;

            // Unsubscribing first keeps a disposed provider from raising events into this region
            // after it has been replaced.
            if (this.geometryProvider != null)
            {
                this.geometryProvider.GeometryUpdated -= this.OnGeometryUpdated;
                this.geometryProvider.Dispose();
            }

            this.geometryProvider = GeometryProviderFactory.CreateGeometryProvider(
                config.GeometrySource,
                config.Geometry,
                config.EpsgCrsId,
                config.BufferDistance,
                config.DataSourceId,
                TimeSpan.FromSeconds(10),
                TimeSpan.Zero,
                guidanceObjectService, guidanceService);

            this.geometryProvider.GeometryUpdated += this.OnGeometryUpdated;
        }

        /// <summary>
        /// Evaluates to null when no provider is set; otherwise each read calls the current
        /// provider.
        /// </summary>
        public IPreparedGeometry ActualGeometry => this.geometryProvider?.Get2DGeometry();

        public Guid Id => this.Config.Id;

        public string Name => this.Config.Name;

        public RegionConfig Config { get; private set; }

        /// <summary>
        /// Uses the same factory arguments as UpdateConfig, including the two fixed TimeSpan
        /// values, so a newly created region and a reconfigured one get equivalent providers.
        /// </summary>
        internal static Region Create(RegionConfig config, NavViewCore.Guidance.IGuidanceObjectService guidanceBodyService, Guidance.Models.IGuidanceServiceEx guidanceService)
        {
            var geom = GeometryProviderFactory.CreateGeometryProvider(config.GeometrySource, config.Geometry, config.EpsgCrsId, config.BufferDistance, config.DataSourceId, TimeSpan.FromSeconds(10), TimeSpan.Zero, guidanceBodyService, guidanceService);
            return new Region(config, geom);
        }

        public void Dispose()
        {
            if (this.geometryProvider != null)
            {
                this.geometryProvider.GeometryUpdated -= this.OnGeometryUpdated;
                this.geometryProvider.Dispose();
            }
        }
    }
}
