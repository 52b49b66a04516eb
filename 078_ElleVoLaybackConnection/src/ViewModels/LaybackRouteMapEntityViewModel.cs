/*
 * Builds the map layer for one layback and the entity layer that draws its route and lay corridor.
 * The map layer creates five entity layers, one each for route, layback and three guidance
 * graphics, and keeps its Name in step with the layback's name. The route layer draws two
 * polylines whose styles come from the layback's graphics config. It redraws them when the layback
 * raises route, corridor or config events. Those events can arrive off the UI thread, so each
 * handler hands its work to the dispatcher captured at construction. Dispose in both classes
 * removes the event handlers added in their constructors.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Extensions;
using ElleVo.Guidance.ViewModels;
using ElleVo.LaybackConnection.Models;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using System;
using System.Windows;
using System.Windows.Threading;

namespace ElleVo.LaybackConnection.ViewModels
{
    class LaybackMapLayerViewModel : MapLayerViewModel
    {
        public LaybackMapLayerViewModel(Layback layback, MapLayer mapLayer) : base(mapLayer)
        {
            Layback = layback;
            Name = Layback.Name;

            // Each entity layer id is derived from Layback.Id and a fixed tag, so layers of
            // different laybacks get different ids, and each layer of one layback gets its own id.
            var route = CreateEntityLayer("Route", GuidUtility.Create(Layback.Id, "Route"));
            AddMapEntityLayerViewModel(new LaybackRouteMapEntityLayerViewModel(Layback, route));

            var laybackLayer = CreateEntityLayer("Layback", GuidUtility.Create(Layback.Id, "Layback"));
            AddMapEntityLayerViewModel(new LaybackMapEntityLayerViewModel(Layback, laybackLayer));

            var laybackGuidance = CreateEntityLayer("Layback Guidance", GuidUtility.Create(Layback.Id, "LaybackGuidance"));
            // The three guidance layers are built by the shared guidance factory from the guidance
            // objects owned by the Layback.
            AddMapEntityLayerViewModel(GuidanceEntityLayerViewModelFactory.Create(Layback.LaybackGuidance, laybackGuidance));
            
            var touchdownMonitorGuidance = CreateEntityLayer("Touchdown Monitor Guidance", GuidUtility.Create(Layback.Id, "TouchdownMonitorGuidance"));
            AddMapEntityLayerViewModel(GuidanceEntityLayerViewModelFactory.Create(Layback.TouchdownMonitorGuidance, touchdownMonitorGuidance));
            
            var referenceToMonitorGuidance = CreateEntityLayer("Reference to Monitor Guidance", GuidUtility.Create(Layback.Id, "ReferenceToMonitorGuidance"));
            AddMapEntityLayerViewModel(GuidanceEntityLayerViewModelFactory.Create(Layback.ReferenceToMonitorGuidance, referenceToMonitorGuidance));

            // ConfigChanged is used here only to refresh the layer name after the layback is
            // renamed.
            Layback.ConfigChanged += OnLaybackConfigChanged;
        }

        public Layback Layback { get; }

        private void OnLaybackConfigChanged(object sender, EventArgs e)
        {
            Name = Layback.Name;
        }

        public override void Dispose()
        {
            // Unsubscribing first stops the Layback from calling into this layer after it is
            // disposed.
            Layback.ConfigChanged -= OnLaybackConfigChanged;
            base.Dispose();
        }
    }

    class LaybackRouteMapEntityLayerViewModel : MapEntityLayerViewModel
    {
        private readonly Dispatcher dispatcher;
        private readonly MapPolylineEntity laybackRoute;
        private readonly MapPolylineEntity layCorridor;

        public LaybackRouteMapEntityLayerViewModel(Layback layback, MapEntityLayer entityLayer) : base(entityLayer)
        {
            Layback = layback;

            // The dispatcher is captured once here, and every later update from the layback's
            // events is queued onto it.
            dispatcher = Application.Current.Dispatcher;

            // The route polyline shows direction marks and the corridor does not; neither has
            // ShouldReduce set, so both are drawn with ShouldReduce turned off.
            laybackRoute = new MapPolylineEntity(entityLayer.Map, null, this)
            {
                ShouldReduce = false,
                ShowDirection = true
            };
            laybackRoute.UpdateConfig(layback.LaybackGraphics.LaybackRoute);
            entityLayer.AddVisual(laybackRoute);

            layCorridor = new MapPolylineEntity(entityLayer.Map, null, this)
            {
                ShouldReduce = false
            };
            layCorridor.UpdateConfig(layback.LaybackGraphics.LayCorridor);
            entityLayer.AddVisual(layCorridor);

            // The first draw uses the nodes the layback already has, before any change event has
            // arrived.
            UpdateLaybackRoute(layback);
            UpdateLayCorridor(layback);

            // All three handlers are removed in Dispose; keep the two lists in step when adding
            // events.
            Layback.ConfigChanged += OnConfigChanged;
            Layback.LaybackRouteChanged += OnLaybackChanged;
            Layback.LayCorridorChanged += OnLayCorridorChanged;
        }
        
        public Layback Layback { get; }

        private void OnConfigChanged(object sender, EventArgs e)
        {
            // Our backend is running on another thread so we need to make sure that the UI 
            // gets updated on the correct dispatcher thread.
            try
            {
                // The update is queued without waiting for it. Any exception from queuing, such as
                // one from a dispatcher that has shut down, is dropped, so the event is simply
                // ignored.
                dispatcher.InvokeWithoutBlocking(() =>
                {
                    UpdateConfiguration(sender as Layback);
                });
            }
            catch 
            {
                // Could be that dispatcher had shutdown. Alternative would be to explicitly unregister the event, but so far seems ok to just return.
            }
        }

        private void OnLaybackChanged(object sender, EventArgs e)
        {
            // Our backend is running on another thread so we need to make sure that the UI 
            // gets updated on the correct dispatcher thread.
            try
            {
                dispatcher.InvokeWithoutBlocking(() =>
                {
                    UpdateLaybackRoute(sender as Layback);
                });
            }
            catch
            {
                // Could be that dispatcher had shutdown. Alternative would be to explicitly unregister the event, but so far seems ok to just return.
            }
        }

        private void OnLayCorridorChanged(object sender, EventArgs e)
        {
            // Our backend is running on another thread so we need to make sure that the UI 
            // gets updated on the correct dispatcher thread.
            try
            {
                dispatcher.InvokeWithoutBlocking(() =>
                {
                    UpdateLayCorridor(sender as Layback);
                });
            }
            catch
            {
                // Could be that dispatcher had shutdown. Alternative would be to explicitly unregister the event, but so far seems ok to just return.
            }
        }

        /// <summary>
        /// Nothing is done when the sender is not a Layback. Otherwise both polylines take their
        /// styles from the current graphics config and are redrawn.
        /// </summary>
        private void UpdateConfiguration(Layback item)
        {
            if (item != null)
            {
                laybackRoute.UpdateConfig(item.LaybackGraphics.LaybackRoute);
                laybackRoute.Render();
                layCorridor.UpdateConfig(item.LaybackGraphics.LayCorridor);
                layCorridor.Render();
            }
        }

        private void UpdateLaybackRoute(Layback item)
        {
            // The layback's nodes are projected one by one into map coordinates, in order, into a
            // new list sized to the node count, and that list is handed to the polyline.
            var nodes = item.LaybackNodes;
            if (nodes != null)
            {
                System.Collections.Generic.List<Common.Cad.PolylineNodeR> projectedNodes =
                    new System.Collections.Generic.List<Common.Cad.PolylineNodeR>(nodes.Count);
                foreach (var node in nodes)
                {
                    Common.Cad.PolylineNodeR projectedNode = Projection.ProjectToMap(node);
                    projectedNodes.Add(projectedNode);
                }
                laybackRoute.Nodes = projectedNodes;
            }
            else
            {
                // With no nodes, the polyline is given null nodes, which clears the route drawn
                // before.
                laybackRoute.Nodes = null;
            }

            // The polyline is redrawn in both branches, so a cleared route is also redrawn.
            laybackRoute.Render();
        }

        private void UpdateLayCorridor(Layback item)
        {
            var nodes = item.LayCorridorNodes;
            if (nodes != null)
            {
                System.Collections.Generic.List<Common.Cad.PolylineNodeR> projectedNodes =
                    new System.Collections.Generic.List<Common.Cad.PolylineNodeR>(nodes.Count);
                foreach (var node in nodes)
                {
                    Common.Cad.PolylineNodeR projectedNode = Projection.ProjectToMap(node);
                    projectedNodes.Add(projectedNode);
                }
                layCorridor.Nodes = projectedNodes;
            }
            else
            {
                layCorridor.Nodes = null;
            }

            // Like the route, the corridor is redrawn whether its nodes were set or cleared.
            layCorridor.Render();
        }

        public override void Dispose()
        {
            Layback.ConfigChanged -= OnConfigChanged;
            Layback.LaybackRouteChanged -= OnLaybackChanged;
            Layback.LayCorridorChanged -= OnLayCorridorChanged;
            base.Dispose();
        }
    }
}
