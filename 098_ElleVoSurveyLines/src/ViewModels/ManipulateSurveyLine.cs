/*
 * Shows an editable view of a survey line on the map while its view model is active. On activation
 * it builds an overlay layer holding one draggable square handle per node and a dotted polyline
 * through the nodes; on deactivation it detaches its view-model handlers and removes that layer.
 * Dragging a handle moves its polyline vertex live, and when the drag completes the pixel offset
 * is converted into an easting and northing shift and written back to the node. Collection and
 * route changes add, retag or remove handles and redraw the line. The change handlers use the
 * layer fields, so they rely on activation having run first.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps;
using ElleVo.NavViewCore.Routes.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace ElleVo.SurveyLines.ViewModels
{
    internal class ManipulateSurveyLine
    {
        /// <summary>
        /// Shared by every handle: the square geometry of size 12 is built once, on first use, and
        /// reused for all nodes.
        /// </summary>
        private readonly Lazy<Geometry> handleGeometry = new Lazy<Geometry>(() => GeometrySymbol.CreateSquare(12));
        private readonly SurveyLineViewModel surveyLineViewModel;
        private readonly Map map;
        /// <summary>
        /// These fields are set in OnSurveyLineViewModelActivated and stay null until then.
        /// </summary>
        private MapLayer mapLayer;
        private InteractiveEntityLayer interactiveLayer;
        private MapEntityLayer entityLayer;
        private MapPolylineEntity polylineEntity;

        public ManipulateSurveyLine(SurveyLineViewModel viewModel, Map map)
        {
            this.surveyLineViewModel = viewModel;
            this.map = map;

            // These subscriptions are removed again in OnSurveyLineViewModelDeactivated.
            surveyLineViewModel.Activated += this.OnSurveyLineViewModelActivated;
            surveyLineViewModel.Deactivated += this.OnSurveyLineViewModelDeactivated;
            surveyLineViewModel.NodeViewModels.CollectionChanged += this.OnNodeViewModelsCollectionChanged;
            surveyLineViewModel.Route.Changed += this.OnRouteChanged;
        }

        private void OnSurveyLineViewModelActivated(object sender, Caliburn.Micro.ActivationEventArgs e)
        {
            mapLayer = map.CreateMapLayer("Edit");
            mapLayer.IsHitTestVisible = true;
            // The maximum z-index keeps the edit layer above the map's other layers so it gets
            // hits first.
            mapLayer.ZIndex = int.MaxValue;
            // A nearly invisible brush (alpha 1 of 255) gives the layer a background, so the empty
            // area between handles still receives mouse events.
            mapLayer.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
            mapLayer.MouseDown += this.OnInteractiveLayerMouseDown;
            map.AddLayer(mapLayer);

            interactiveLayer = new InteractiveEntityLayer(map, "SurveyLine", Guid.NewGuid()) { IsHitTestVisible = true };
            InteractiveEntityLayer.SetZIndex(interactiveLayer, int.MaxValue);
            mapLayer.AddLayer(interactiveLayer);

            // Each handle carries its node in Tag, which every handle event handler uses to get
            // back to the node.
            foreach (var node in surveyLineViewModel.NodeViewModels)
            {
                interactiveLayer.AddHandle(CreateHandle(node, handleGeometry.Value));
                node.PropertyChanged += this.OnNodePropertyChanged;
            }
            // Rendering once after the loop avoids a render per added handle.
            interactiveLayer.Render();

            entityLayer = mapLayer.CreateEntityLayer(surveyLineViewModel.Name, Guid.NewGuid());
            mapLayer.AddLayer(entityLayer);

            polylineEntity = new MapPolylineEntity(map)
            {
                Stroke = map.GetContrastingBrush(),
                Thickness = 3,
                DashStyle = DashStyles.Dot,
                DashCap = PenLineCap.Round,
                ISelectable = new SelectableEditableSurveyLine(surveyLineViewModel),
            };
            entityLayer.AddVisual(polylineEntity);

            UpdatePolyline();
        }

        private void OnInteractiveLayerMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Origin holds the node's projected map position. A drag builds up in DeltaX and DeltaY
        /// rather than moving Origin, until OnNodeManipulationCompletedEvent folds the offset in.
        /// </summary>
        private Handle CreateHandle(NodeViewModel node, Geometry geometry)
        {
            var handle = new Handle(map)
            {
                Geometry = geometry,
                Origin = Projection.ProjectToMap(node.Geographic2D),
                SupportedGestures = System.Windows.Input.ManipulationModes.Translate,
                Tag = node,
                MinimumScale = 0.5,
            };
            handle.ISelectable = new SelectableHandle(handle);
            handle.TranslatedEvent += this.OnNodeTranslated;
            handle.ManipulationCompletedEvent += this.OnNodeManipulationCompletedEvent;
            handle.RemoveEvent += this.OnNodeRemoved;

            return handle;
        }

        /// <summary>
        /// Only the view model is told; the handle comes off the layer when a resulting Remove
        /// reaches OnNodeViewModelsCollectionChanged.
        /// </summary>
        private void OnNodeRemoved(object sender, EventArgs e)
        {
            if (sender is Handle handle && handle.Tag is NodeViewModel node)
            {
                surveyLineViewModel.RemoveNode(node);
            }
        }

        /// <summary>
        /// Rebuilds every point in collection order, so polyline vertex i always belongs to node i;
        /// OnNodeTranslated depends on that index mapping.
        /// </summary>
        private void UpdatePolyline()
        {
            var points = new List<System.Windows.Point>();
            foreach (var node in surveyLineViewModel.NodeViewModels)
            {
                System.Windows.Point point = Projection.ProjectToMap(node.Geographic2D);
                points.Add(point);
            }
            polylineEntity.Points = points;
            polylineEntity.Render();
        }

        /// <summary>
        /// Commits a finished drag. DeltaY is subtracted from northing because screen Y grows
        /// downward while northing grows upward; a drag of DeltaX 10 and DeltaY 5 adds the
        /// converted 10 to easting and takes the converted 5 from northing.
        /// </summary>
        private void OnNodeManipulationCompletedEvent(object sender, EventArgs e)
        {
            if (sender is Handle handle && handle.Tag is NodeViewModel node)
            {
                Projected2D projected = node.Geographic2D.ToProjected2D();
                projected.Easting += Length.FromProjected2D(handle.DeltaX);
                projected.Northing -= Length.FromProjected2D(handle.DeltaY);
                // The delta is cleared before Origin moves, so the handle is not drawn at the new
                // origin plus the old offset.
                handle.ClearDelta();
                handle.Origin = Projection.ProjectToMap(projected);
                node.Geographic2D = projected.ToGeographic2D();
                UpdatePolyline();
            }
        }

        /// <summary>
        /// Only Add and Remove change the handles, but the polyline is rebuilt after every action.
        /// </summary>
        private void OnNodeViewModelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var node in e.NewItems.OfType<NodeViewModel>())
                    {
                        interactiveLayer.AddHandle(CreateHandle(node, handleGeometry.Value));
                        node.PropertyChanged += OnNodePropertyChanged;
                    }
                    interactiveLayer.Render();

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var vm in e.OldItems.OfType<NodeViewModel>())
                    {
                        // Handles are matched by the node reference in Tag; a node with no
                        // matching handle is skipped.
                        var handle = interactiveLayer.Visuals.OfType<Handle>().FirstOrDefault(i => i.Tag == vm);
                        if (handle != null)
                        {
                            interactiveLayer.RemoveHandle(handle);
                            vm.PropertyChanged -= OnNodePropertyChanged;
                        }
                    }
                    interactiveLayer.Render();
                    break;
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    break;
            }
            UpdatePolyline();
        }

        private void OnNodePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void OnRouteChanged(object sender, EventArgs e)
        {
            // Reuses existing handles by position, retagging them with the node now at that index and
            // moving them to it; adds handles when there are more nodes than visuals and removes
            // the surplus ones when there are fewer.
            int index = 0;
            foreach (var node in surveyLineViewModel.NodeViewModels)
            {
                // Visuals counts every visual on the layer, not only handles; once index reaches
                // that count, new handles are appended.
                if (index >= interactiveLayer.Visuals.Count())
                {
                    interactiveLayer.AddHandle(CreateHandle(node, handleGeometry.Value));
                    node.PropertyChanged += OnNodePropertyChanged;
                    index++;
                }
                else
                {
                    // Index advances even when the visual is not a Handle, so positions stay
                    // aligned with Visuals.
                    if (interactiveLayer.Visuals.ElementAt(index++) is Handle handle)
                    {
                        handle.Tag = node;
                        handle.Origin = Projection.ProjectToMap(node.Geographic2D);
                    }
                }
            }
            // ToList copies the surplus before any removal, so Visuals is not changed while it is
            // being enumerated. For example, with 5 visuals and 3 nodes, index ends at 3 and the
            // last two handles are removed.
            foreach (var surplus in interactiveLayer.Visuals.Skip(index).OfType<Handle>().ToList())
            {
                interactiveLayer.RemoveHandle(surplus);
            }
            interactiveLayer.Render();
            UpdatePolyline();
        }

        /// <summary>
        /// Live preview during a drag: only this node's vertex moves, to Origin plus the current
        /// delta; the node itself is updated when the drag completes.
        /// </summary>
        private void OnNodeTranslated(object sender, EventArgs e)
        {
            if (sender is Handle handle && handle.Tag is NodeViewModel node)
            {
                // IndexOf returns -1 when the node is no longer in the collection, and then no
                // vertex is changed.
                var index = surveyLineViewModel.NodeViewModels.IndexOf(node);
                if (index >= 0)
                {
                    var point = new System.Windows.Point(handle.Origin.X + handle.DeltaX, handle.Origin.Y + handle.DeltaY);
                    polylineEntity.Points[index] = point;
                    // Assigning the list back to Points passes the in-place edit through the
                    // property setter.
                    polylineEntity.Points = polylineEntity.Points;
                }
                polylineEntity.Render();
            }
        }

        /// <summary>
        /// Activated is unsubscribed too, so this instance does not rebuild its layers on a later
        /// activation. Removing mapLayer also removes its child layers.
        /// </summary>
        private void OnSurveyLineViewModelDeactivated(object sender, Caliburn.Micro.DeactivationEventArgs e)
        {
            surveyLineViewModel.Activated -= this.OnSurveyLineViewModelActivated;
            surveyLineViewModel.Deactivated -= this.OnSurveyLineViewModelDeactivated;
            surveyLineViewModel.NodeViewModels.CollectionChanged -= this.OnNodeViewModelsCollectionChanged;
            surveyLineViewModel.Route.Changed -= this.OnRouteChanged;

            map.RemoveLayer(mapLayer);
        }
    }
}
