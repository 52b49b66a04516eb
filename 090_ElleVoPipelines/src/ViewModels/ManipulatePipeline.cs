/*
 * Puts a pipeline's nodes into an editable overlay on the map while its view model is active: one
 * draggable square handle per node, plus a dotted polyline joining the nodes in collection order.
 * Each handle carries its node in Tag, so drag, drop and remove events lead back to the node and
 * to the pipeline view model. While a handle is dragged, only the polyline point at that node's
 * index moves. On release, the pixel delta becomes a projected easting/northing shift that is
 * written back to the node, and the whole polyline is rebuilt. Collection changes add, remove or
 * rebuild handles, and deactivation drops the subscriptions and removes the overlay layer.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps;
using ElleVo.NavViewCore.Routes.ViewModels;
using ElleVo.Pipelines.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using static ElleVo.Maps.InteractionExtensions;

namespace ElleVo.Pipelines.ViewModels
{
    internal class ManipulatePipeline
    {
        private readonly PipelineViewModel pipelineViewModel;
        private readonly Map map;
        private MapLayer mapLayer;
        private InteractiveEntityLayer interactiveLayer;
        private MapEntityLayer entityLayer;
        private MapPolylineEntity polylineEntity;
        /// <summary>
        /// Lazy, so one 12-unit square geometry is built on first use and shared by every handle.
        /// </summary>
        private Lazy<Geometry> handleGeometry = new Lazy<Geometry>(() => GeometrySymbol.CreateSquare(12));

        public ManipulatePipeline(PipelineViewModel viewModel, Map map)
        {
            pipelineViewModel = viewModel;
            this.map = map;

            // These four subscriptions are all removed in OnPipelineViewModelDeactivated, so after
            // one deactivation this instance no longer reacts to a later activation.
            pipelineViewModel.Activated += OnPipelineViewModelActivated;
            pipelineViewModel.Deactivated += OnPipelineViewModelDeactivated;
            pipelineViewModel.NodeViewModels.CollectionChanged += OnNodeViewModelsCollectionChanged;
            pipelineViewModel.Route.Changed += OnRouteChanged;
        }

        private void OnPipelineViewModelActivated(object sender, Caliburn.Micro.ActivationEventArgs e)
        {
            // The overlay is rebuilt on each activation, and the maximum ZIndex keeps it above the
            // other map layers.
            mapLayer = map.CreateMapLayer("Edit");
            mapLayer.IsHitTestVisible = true;
            mapLayer.ZIndex = Int32.MaxValue;
            // A nearly invisible brush, rather than none, lets WPF hit-test empty areas of the
            // layer, so clicks anywhere on it raise MouseDown.
            mapLayer.Background = new SolidColorBrush(Color.FromArgb(0x01, 0x00, 0x00, 0x00));
            mapLayer.MouseDown += OnInteractiveLayerMouseDown;
            map.AddLayer(mapLayer);

            interactiveLayer = new InteractiveEntityLayer(map, "Pipeline", Guid.NewGuid())
            {
                IsHitTestVisible = true
            };
            System.Windows.Controls.Panel.SetZIndex(interactiveLayer, Int32.MaxValue);
            mapLayer.AddLayer(interactiveLayer);

            // Handles are added in collection order, and OnRouteChanged later pairs visuals with
            // nodes by that same position.
            foreach (var item in pipelineViewModel.NodeViewModels)
            {
                interactiveLayer.AddHandle(CreateHandle(item, handleGeometry.Value));
                item.PropertyChanged += OnNodePropertyChanged;
            }

            // Rendered once, after all the handles are added.
            interactiveLayer.Render();

            entityLayer = mapLayer.CreateEntityLayer(pipelineViewModel.Name, Guid.NewGuid());
            mapLayer.AddLayer(entityLayer);
            // ISelectable ties the dotted line to the pipeline view model rather than to a single
            // node.
            polylineEntity = new MapPolylineEntity(map)
            {
                Stroke = map.GetContrastingBrush(),
                Thickness = 2,
                DashStyle = DashStyles.Dot,
                DashCap = PenLineCap.Round,
                ShouldReduce = false,
                ISelectable = new SelectableEditablePipeline(pipelineViewModel) { }
            };

            entityLayer.AddVisual(polylineEntity);
            // Must follow the assignment of polylineEntity above, because UpdatePolyline writes
            // into it.
            UpdatePolyline();
        }

        private void OnInteractiveLayerMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Places the handle at the node's map position; Tag = node is how every handle event finds
        /// its node again.
        /// </summary>
        private Handle CreateHandle(NodeViewModel node, Geometry geometry)
        {

            var handle = new Handle(map)
            {
                Geometry = geometry,
                SupportedGestures = System.Windows.Input.ManipulationModes.Translate,
                Origin = node.Geographic2D.ProjectToMap(),
                Tag = node,
                MinimumScale = 0.5,
            };
            handle.ISelectable = new SelectableHandle(handle);

            handle.TranslatedEvent += OnNodeTranslated;
            handle.ManipulationCompletedEvent += OnNodeManipulationCompletedEvent;
            handle.RemoveEvent += OnNodeRemoved;

            return handle;
        }

        /// <summary>
        /// Ignores senders that are not a Handle tagged with a node; otherwise removal is left to
        /// the pipeline view model.
        /// </summary>
        private void OnNodeRemoved(object sender, EventArgs e)
        {
            if (sender is Handle handle && handle.Tag is ElleVo.NavViewCore.Routes.ViewModels.NodeViewModel node)
            {
                pipelineViewModel.RemoveNode(node);
            }
        }

        /// <summary>
        /// Rebuilds the line from scratch in collection order, so point i always belongs to node i;
        /// with no nodes it gets an empty list.
        /// </summary>
        private void UpdatePolyline()
        {
            var points = new System.Collections.Generic.List<Point>();

            foreach (var item in pipelineViewModel.NodeViewModels)
            {
                var mapPoint = item.Geographic2D.ProjectToMap();
                points.Add(mapPoint);
            }

            polylineEntity.Points = points;
            polylineEntity.Render();
        }

        /// <summary>
        /// Turns the drop into a real move: the handle's pixel delta is added in projected units.
        /// Example: DeltaX 10, DeltaY 4 raises easting by Length.FromProjected2D(10) and lowers
        /// northing by Length.FromProjected2D(4), because screen Y grows downward while northing
        /// grows upward.
        /// </summary>
        private void OnNodeManipulationCompletedEvent(object sender, EventArgs e)
        {
            if (sender is Handle handle && handle.Tag is ElleVo.NavViewCore.Routes.ViewModels.NodeViewModel node)
            {
                var projected = node.Geographic2D.ToProjected2D();
                projected.Easting += Length.FromProjected2D(handle.DeltaX);
                projected.Northing -= Length.FromProjected2D(handle.DeltaY);
                // The delta is cleared before Origin is reset, so the move isn't counted twice
                // once Origin already includes it.
                handle.ClearDelta();
                handle.Origin = projected.ProjectToMap();

                node.Geographic2D = projected.ToGeographic2D();

                // Route information is recomputed only while it is selected.
                if (pipelineViewModel.RouteInformationSelected)
                {
                    pipelineViewModel.UpdateRouteInformation();
                }

                UpdatePolyline();
            }
        }

        private void OnNodeViewModelsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        // OfType skips any new item that isn't a NodeViewModel.
                        foreach (var item in e.NewItems.OfType<NodeViewModel>())
                        {
                            interactiveLayer.AddHandle(CreateHandle(item, handleGeometry.Value));
                            item.PropertyChanged += OnNodePropertyChanged;
                        }

                        interactiveLayer.Render();
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        foreach (var vm in e.OldItems.OfType<NodeViewModel>())
                        {
                            // The handle is found by its node reference; if none matches, the
                            // node's PropertyChanged subscription is left in place.
                            var handle = interactiveLayer.Visuals.OfType<Handle>().FirstOrDefault(i => i.Tag == vm);
                            if (handle != null)
                            {
                                interactiveLayer.RemoveHandle(handle);
                                vm.PropertyChanged -= OnNodePropertyChanged;
                            }
                        }
                        interactiveLayer.Render();
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    {
                        // ToList takes a copy, because RemoveHandle changes Visuals during the
                        // loop.
                        foreach (var handle in interactiveLayer.Visuals.OfType<Handle>().ToList())
                        {
                            if (handle.Tag is NodeViewModel oldNode)
                            {
                                oldNode.PropertyChanged -= OnNodePropertyChanged;
                            }
                            interactiveLayer.RemoveHandle(handle);
                        }

                        // After a reset, the handles are rebuilt from the current collection
                        // rather than from the event arguments.
                        foreach (var item in pipelineViewModel.NodeViewModels)
                        {
                            interactiveLayer.AddHandle(CreateHandle(item, handleGeometry.Value));
                            item.PropertyChanged += OnNodePropertyChanged;
                        }

                        interactiveLayer.Render();
                    }
                    break;
            }
            // Runs for every action, so the line is rebuilt from the nodes even when Replace or
            // Move change nothing else.
            UpdatePolyline();
        }

        private void OnNodePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Re-pairs handles with nodes by position: visual i is retagged with node i, and nodes
        /// beyond the visual count get new handles. Example: 3 visuals and 5 nodes retag three
        /// handles and create two. Handle origins are not moved here, and surplus visuals stay as
        /// they are.
        /// </summary>
        private void OnRouteChanged(object sender, EventArgs e)
        {
            var index = 0;
            foreach (var item in pipelineViewModel.NodeViewModels)
            {
                if (index >= interactiveLayer.Visuals.Count())
                {
                    interactiveLayer.AddHandle(CreateHandle(item, handleGeometry.Value));
                    item.PropertyChanged += OnNodePropertyChanged;
                    index++;
                }
                else
                {
                    if (interactiveLayer.Visuals.ElementAt(index++) is Handle handle)
                    {
                        handle.Tag = item;
                    }
                }
            }
        }

        private void OnNodeTranslated(object sender, EventArgs e)
        {
            if (sender is Handle handle && handle.Tag is ElleVo.NavViewCore.Routes.ViewModels.NodeViewModel node)
            {
                // The index works because UpdatePolyline builds the points in the same order as
                // NodeViewModels.
                var index = pipelineViewModel.NodeViewModels.IndexOf(node);
                if (index >= 0)
                {
                    // Origin and delta are both in map coordinates, so no projection is needed
                    // while dragging.
                    var p = new Point(handle.Origin.X + handle.DeltaX, handle.Origin.Y + handle.DeltaY);
                    polylineEntity.Points[index] = p;
                    // The list is changed in place, then passed back through the Points setter
                    // before rendering.
                    polylineEntity.Points = polylineEntity.Points;
                }
                polylineEntity.Render();
            }
        }

        /// <summary>
        /// Removing mapLayer also takes away the handles and the polyline inside it.
        /// </summary>
        private void OnPipelineViewModelDeactivated(object sender, Caliburn.Micro.DeactivationEventArgs e)
        {
            pipelineViewModel.Activated -= OnPipelineViewModelActivated;
            pipelineViewModel.Deactivated -= OnPipelineViewModelDeactivated;
            pipelineViewModel.NodeViewModels.CollectionChanged -= OnNodeViewModelsCollectionChanged;
            pipelineViewModel.Route.Changed -= OnRouteChanged;

            map.RemoveLayer(mapLayer);
        }
    }
}
