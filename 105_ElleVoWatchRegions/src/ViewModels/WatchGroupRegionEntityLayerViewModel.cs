/*
 * Draws one watch Region on a map layer as a single polygon entity, and switches its styling when
 * the region is triggered. Geometry changes and trigger changes only set a requiresUpdate flag.
 * UpdateIfRequired then queues UpdateRegion through Invoke. UpdateRegion projects the region's
 * exterior and interior rings to map points and updates the existing entity, or creates and adds
 * the entity on the first usable geometry. The GeometryUpdated subscription taken in the
 * constructor is released in Dispose.
 */
namespace ElleVo.WatchRegions.ViewModels
{
    using ElleVo.Maps;
    using ElleVo.Maps.ViewModels;
    using ElleVo.Common.Helpers;
    using ElleVo.WatchRegions.Models;
    using NetTopologySuite.Geometries;
    using MapsProjection = ElleVo.Maps.Projection;
    using ElleVo.Common.Interfaces;
    using System.Windows;
    using System.Linq;
    using System;
    using System.Collections.Generic;
    using System.Windows.Threading;

    internal class WatchGroupRegionEntityLayerViewModel : MapEntityLayerViewModel
    {
        private readonly Region region;
        private MapEntity entity;
        private PolygonEntityConfig regionGraphics;
        private PolygonEntityConfig triggeredGraphics;
        private bool requiresUpdate;
        /// <summary>
        /// Either regionGraphics or triggeredGraphics. It starts as regionGraphics, which matches
        /// IsTriggered starting false.
        /// </summary>
        private PolygonEntityConfig graphicsSettingsToUse;

        private DateTime lastUpdatedTime = DateTime.MinValue;

        public WatchGroupRegionEntityLayerViewModel(
            Region region,
            MapEntityLayer layer,
            PolygonEntityConfig regionGraphics,
            PolygonEntityConfig triggeredGraphics)
            : base(layer)
        {
            this.region = region;
            this.regionGraphics = regionGraphics;
            this.triggeredGraphics = triggeredGraphics;
            this.graphicsSettingsToUse = regionGraphics;

            // The handler is attached before the first UpdateRegion call. Dispose detaches it so
            // the region does not keep this layer alive.
            this.region.GeometryUpdated += this.OnGeometryUpdated;
            this.UpdateRegion();
        }

        public Region Region => this.region;

        public override void Dispose()
        {
            this.region.GeometryUpdated -= this.OnGeometryUpdated;

            base.Dispose();
        }

        private void OnGeometryUpdated(object sender, EventArgs e)
        {
            // Only marks the layer as dirty. Redrawing waits for the next UpdateIfRequired call.
            this.requiresUpdate = true;
        }

        public bool IsTriggered { get; private set; }

        /// <summary>
        /// Repeated calls with the same state do nothing. A change swaps the style and marks the
        /// entity for redraw.
        /// </summary>
        public void UpdateIsTriggered(bool isTriggered)
        {
            if (isTriggered != this.IsTriggered)
            {
                this.IsTriggered = isTriggered;

                this.graphicsSettingsToUse = isTriggered ? this.triggeredGraphics : this.regionGraphics;
                this.requiresUpdate = true;
            }
        }

        public void UpdateIfRequired()
        {
            if (this.requiresUpdate)
            {
                // The flag is checked on the calling thread, and the redraw is handed to Invoke at
                // Normal dispatcher priority.
                this.Invoke(
                    () =>
                    {
                        this.UpdateRegion();
                    },
                    DispatcherPriority.Normal);
            }
        }

        public void UpdateRegion()
        {
            this.lastUpdatedTime = this.region.LatestUpdate;

            try
            {
                // Null or empty geometry returns early without clearing requiresUpdate, so the
                // next UpdateIfRequired tries again.
                if (this.region.ActualGeometry?.Geometry == null || this.region.ActualGeometry.Geometry.IsEmpty)
                {
                    return;
                }

                // Geometry that is not a single Polygon creates or changes no entity, but the
                // layer is still rendered and the flag cleared.
                if (this.region.ActualGeometry.Geometry is Polygon polygon)
                {
                    // InteriorPoint is used rather than a true centroid because it always lies
                    // inside the shape, even for concave regions. It serves as both label position
                    // and origin.
                    var centroid = this.region.ActualGeometry.Geometry.InteriorPoint;
                    if (this.entity is MapPolygonEntity existingPolyEntity)
                    {
                        existingPolyEntity.Label = this.region.Name ?? string.Empty;

                        existingPolyEntity.LabelPosition = MapsProjection.ProjectToMap(centroid.X, centroid.Y);

                        existingPolyEntity.ExteriorRing = polygon.ExteriorRing.Coordinates
                            .Select(i => MapsProjection.ProjectToMap(i.X, i.Y)).ToList();

                        // The cast turns each List of points into the IList element type that
                        // InteriorRings expects.
                        existingPolyEntity.InteriorRings = polygon.InteriorRings
                            .Select(r => r.Coordinates.Select(c => MapsProjection.ProjectToMap(c.X, c.Y)).ToList())
                            .Cast<IList<System.Windows.Point>>()
                            .ToList();

                        existingPolyEntity.Origin = MapsProjection.ProjectToMap(centroid.X, centroid.Y);
                        existingPolyEntity.UpdateConfig(this.graphicsSettingsToUse);
                    }
                    else
                    {
                        // The first usable polygon creates the entity and adds it to the layer.
                        // Later calls go through the branch above and update it in place.
                        var mapEntity = new MapPolygonEntity(this.EntityLayer.Map)
                        {
                            Label = this.region.Name ?? string.Empty,
                            LabelPosition = MapsProjection.ProjectToMap(centroid.X, centroid.Y),
                        };

                        mapEntity.ExteriorRing = polygon.ExteriorRing.Coordinates
                            .Select(i => MapsProjection.ProjectToMap(i.X, i.Y)).ToList();

                        mapEntity.InteriorRings = polygon.InteriorRings
                            .Select(r => r.Coordinates.Select(c => MapsProjection.ProjectToMap(c.X, c.Y)).ToList())
                            .Cast<IList<System.Windows.Point>>()
                            .ToList();

                        mapEntity.Origin = MapsProjection.ProjectToMap(centroid.X, centroid.Y);
                        mapEntity.UniqueName = new UniqueName(Guid.NewGuid(), this.region.Name, null);
                        mapEntity.UpdateConfig(this.graphicsSettingsToUse);

                        this.entity = mapEntity;
                        this.AddMapEntity(this.entity);
                    }
                }

                this.RenderLayer();
                // The flag is cleared only after rendering succeeds. If an exception is swallowed
                // below, the flag stays set and the update is retried.
                this.requiresUpdate = false;
            }
            catch
            {
                // Under some circumstances a number of frames of data are returned. For some reason, if these
                // really old frames are still lingering after a resize happens elsewhere it crashes. However, this
                // is just a graphical thing, which will be remedied once the next good frame of data is issued.
            }
        }
    }
}
