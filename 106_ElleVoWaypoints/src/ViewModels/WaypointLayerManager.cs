/*
 * Keeps a map layer tree in step with the waypoint service. Each active waypoint gets an entity
 * layer under a group layer named after its category, recorded in a dictionary together with its
 * WaypointEntityLayerViewModel. Service add and remove events create or tear down these layers.
 * Each waypoint's ConfigChanged event handles activation, deactivation and moves between
 * categories. Inactive waypoints found at startup get the ConfigChanged handler without a layer,
 * so activating them later brings a layer in.
 */
namespace ElleVo.Waypoints.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using Common.Extensions;

    using Maps;
    using Maps.ViewModels;

    using Waypoints.Events;

    internal class WaypointLayerManager : MapLayerViewModel
    {
        private readonly IWaypointService _waypointService;
        private readonly MapLayer _mapLayer;
        /// <summary>
        /// Keyed by waypoint instance; Dictionary.Add throws if the same instance is added twice.
        /// </summary>
        private readonly Dictionary<Waypoint, WaypointEntityLayerViewModel> _waypointLayers
            = new Dictionary<Waypoint, WaypointEntityLayerViewModel>();

        public WaypointLayerManager(IWaypointService waypointService, MapLayer mapLayer)
            : base(mapLayer)
        {
            _waypointService = waypointService;
            _mapLayer = mapLayer;
            Initialize();

            _waypointService.CollectionChanged += OnWaypointCollectionChanged;
        }

        private void Initialize()
        {
            // The group layer is fetched or created for each category before its members are
            // checked, so a category whose waypoints are all inactive still gets a group layer.
            foreach (var group in _waypointService.Waypoints.GroupBy(i => i.Category))
            {
                MapLayer groupLayer = _mapLayer.GetOrCreateGroupLayer(group.Key);
                foreach (var waypoint in group)
                {
                    if (waypoint.Active)
                    {
                        AddWaypointLayer(waypoint, groupLayer);
                    }
                    else
                    {
                        TrackWaypointChanges(waypoint);
                    }
                }
            }
        }

        private void OnWaypointCollectionChanged(object sender, WaypointCollectionChangedEventArgs e)
        {
            if (e is WaypointAddedEventArgs added)
            {
                OnWaypointAdded(added.Waypoint);
            }
            else if (e is WaypointRemovedEventArgs)
            {
                OnWaypointRemoved(e.Waypoint);
            }
        }

        private void AddWaypointLayer(Waypoint waypoint, MapLayer parent)
        {
            // The layer creation, the dictionary entry and the change tracking all run inside the
            // one delegate passed to currentDispatcher.InvokeIfRequired.
            currentDispatcher.InvokeIfRequired(() =>
            {
                MapEntityLayer entityLayer = parent.CreateEntityLayer(waypoint.Name, waypoint.Id);
                parent.AddLayer(entityLayer);

                WaypointEntityLayerViewModel waypointLayerViewModel = new WaypointEntityLayerViewModel(waypoint, _waypointService, entityLayer);
                _waypointLayers.Add(waypoint, waypointLayerViewModel);

                TrackWaypointChanges(waypoint);
            });
        }

        private void TrackWaypointChanges(Waypoint waypoint)
        {
            // Removing the handler before adding it keeps exactly one subscription, even though
            // both Initialize and AddWaypointLayer call this.
            waypoint.ConfigChanged -= OnWaypointChanged;
            waypoint.ConfigChanged += OnWaypointChanged;
        }

        private void OnWaypointAdded(Waypoint waypoint)
        {
            // Null or inactive waypoints get no layer.
            if (waypoint is null || !waypoint.Active)
            {
                return;
            }
            MapLayer mapLayer = _mapLayer.GetOrCreateGroupLayer(waypoint.Category);
            AddWaypointLayer(waypoint, mapLayer);
        }

        private void OnWaypointRemoved(Waypoint waypoint)
        {
            // The handler is detached first, so it is gone even when one of the early returns
            // below is taken.
            waypoint.ConfigChanged -= OnWaypointChanged;

            if(!_waypointLayers.TryGetValue(waypoint, out WaypointEntityLayerViewModel waypointLayerViewModel))
            {
                return;
            }

            MapLayer mapLayer = waypointLayerViewModel.EntityLayer.ParentLayer;
            // If the entity layer has no parent, nothing more is done.
            if (mapLayer == null)
            {
                return;
            }
            mapLayer.RemoveLayer(waypointLayerViewModel.EntityLayer, true);
            _waypointLayers.Remove(waypoint);
            waypointLayerViewModel.Dispose();

            // Called on the former parent, so a category group emptied by this removal can be
            // pruned.
            mapLayer.RemoveMapLayerTreeIfEmpty();
        }

        private void OnWaypointChanged(object sender, EventArgs e)
        {
            if(sender is not Waypoint waypoint)
            {
                return;
            }

            // A waypoint with no layer is handled as an add. An inactive waypoint that becomes
            // active gets its layer here; one still inactive stops in OnWaypointAdded.
            if(!_waypointLayers.TryGetValue(waypoint, out WaypointEntityLayerViewModel waypointLayerViewModel))
            {
                OnWaypointAdded(waypoint);
                return;
            }

            MapLayer mapLayer = waypointLayerViewModel.EntityLayer.ParentLayer;
            if (mapLayer is null)
            {
                return;
            }

            // On deactivation the layer is removed and disposed, but the handler stays attached,
            // so a later reactivation re-enters through the add path above.
            if (!waypoint.Active)
            {
                mapLayer.RemoveLayer(waypointLayerViewModel.EntityLayer, true);
                _waypointLayers.Remove(waypoint);
                waypointLayerViewModel.Dispose();
            }
            else if (waypointLayerViewModel.EntityLayer.ParentLayer.LayerName != waypoint.Category)
            {
                // On a category change, the same entity layer is moved under the group layer for
                // the new category, which is created if needed.
                MapLayer parentLayer = _mapLayer.GetOrCreateGroupLayer(waypoint.Category);
                waypointLayerViewModel.EntityLayer.ChangeParent(parentLayer);
            }

            // mapLayer is the parent captured before any move, so the old group is pruned if it is
            // now empty.
            mapLayer.RemoveMapLayerTreeIfEmpty();
        }

        /// <summary>
        /// Detaches every handler this manager attached to a waypoint, whether or not it has a
        /// layer.
        /// </summary>
        public override void Dispose()
        {
            // The service handler is detached first, so no new layers are made during teardown.
            _waypointService.CollectionChanged -= OnWaypointCollectionChanged;

            foreach (var waypointLayer in _waypointLayers)
            {
                waypointLayer.Key.ConfigChanged -= OnWaypointChanged;
            }

            foreach (var waypoint in _waypointService.Waypoints)
            {
                waypoint.ConfigChanged -= OnWaypointChanged;
            }

            base.Dispose();
        }
    }
}
