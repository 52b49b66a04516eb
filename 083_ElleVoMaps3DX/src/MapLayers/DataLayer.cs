/*
 * Wraps one 3D element as a map layer: it puts the element into the map control's real-world
 * content while visible, draws a selection indicator while selected, shows an optional 3D label,
 * and turns mouse clicks into selection, transparency and context-menu actions. The label text and
 * location are either supplied by the caller or derived from the element, either a model's
 * location or the halfway point along a tube's path. For elements that report position or shape
 * changes (terrain excluded), each change rebuilds the selection indicator, keeps a followed layer
 * in view and recomputes derived labels. Dispose detaches the layer and removes its scene
 * elements; after that the IsVisible and ShowLabels setters and the selection-graphics update do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;
using ElleVo.Maps3DX.Core;
using ElleVo.Maps3DX.Models;
using ElleVo.Maps3DX.Other3DControls;
using ElleVo.Maps3DX.Terrains;
using ElleVo.Maps3DX.Tubes;
using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Model;

namespace ElleVo.Maps3DX.MapLayers
{
    /// <summary>
    /// A map layer that wraps a model
    /// </summary>
    public class DataLayer : BindableObject, IMapLayer
    {
        /// <summary>
        /// Backing field for Name; derived labels take their text from it.
        /// </summary>
        private string name;
        private bool showLabels;
        private bool isSelected;
        /// <summary>
        /// Indicator currently added to the real-world content; null when the layer is not selected
        /// or the element provides no indicator.
        /// </summary>
        private Element3D selectionGraphics;
        private readonly IMenuProvider menuProvider;
        /// <summary>
        /// True while labelInfo is derived from MapData rather than supplied; cleared by any
        /// LabelInfo assignment or when construction cannot derive a label.
        /// </summary>
        private bool automaticLabels;
        private DataLayerLabelInfo labelInfo;
        /// <summary>
        /// Created on first display and then reused; hiding labels only removes it from the
        /// content.
        /// </summary>
        private Label3DControl labelControl;

        /// <summary>
        /// Set once by Dispose and never reset.
        /// </summary>
        private bool isDisposed;
        private bool isVisible = true;

        /// <summary>
        /// Creates a new data layer
        /// </summary>
        /// <param name="id">The associated unique ID</param>
        /// <param name="name">The name of the layer</param>
        /// <param name="parentLayer">The layer containing the data layer</param>
        /// <param name="mapData">The map data associated with the layer</param>
        /// <param name="menuProvider">Optional context menu provider</param>
        /// <param name="customLabelInfo">Optional custom label information. If not specified, default calculates label info</param>
        /// <param name="visible">Whether the layer is initially visible or not</param>
        /// <param name="labels">Whether or not to show labels</param>
        public DataLayer(Guid id, string name, GroupLayer parentLayer, Element3D mapData, IMenuProvider menuProvider = null, DataLayerLabelInfo customLabelInfo = null, bool? visible = null, bool? labels = null)
        {
            this.menuProvider = menuProvider;
            this.name = name;
            Id = id;
            // The map comes from the parent, so parentLayer must not be null.
            Map = parentLayer.Map;
            ParentLayer = parentLayer;
            MapData = mapData;

            // A null visible means shown; a null labels means hidden.
            isVisible = visible ?? true;
            showLabels = labels ?? false;
            labelInfo = customLabelInfo;

            // If no labels are specified, autogenerate them
            if (customLabelInfo == null)
            {
                automaticLabels = true;
                UpdateDefaultLabels();

                // If labels are still null, don't default to automatic labeling
                if (labelInfo == null)
                {
                    // Only ModelControl3DX, and TubeControl3DX with at least two path points,
                    // yield a label, so any other element turns derivation off for good, and later
                    // shape changes will not retry it.
                    automaticLabels = false;
                }
            }
            if (isVisible)
            {
                // A layer created hidden is added later by the IsVisible setter.
                Map.MapControl.RealWorldContent.Add(MapData);
            }

            // Captured by the handler below, which treats models and other elements differently
            // when following.
            var modelControl = MapData as ModelControl3DX;
            // Terrain controls are excluded, so they get neither change handling nor the mouse
            // handler on their element.
            if (MapData is ILodControl3DX controlWithPositionAndShape && !(MapData is TerrainControl3DX))
            {
                controlWithPositionAndShape.PositionOrShapeChanged += (sender, args) =>
                {
                    // Update selection graphics in case bounding box changes
                    UpdateSelectionGraphics();

                    // If following, update map here
                    if (Map.FollowedLayer == this)
                    {
                        // Always zoom to model if followed
                        if (modelControl != null)
                        {
                            // Models use the map control's own follow routine; other elements are
                            // kept in view by zooming to their current extent.
                            Map.MapControl.FollowModelOnModelPositioningChange(modelControl);
                        }
                        else
                        {
                            Map.MapControl.ZoomToRealWorldExtent(Map.FollowedLayer.GetExtent().ToRect3D(), true);
                        }
                    }

                    // Update default labels if specified
                    if (automaticLabels)
                    {
                        UpdateDefaultLabels();
                    }
                };

                // Clicks on the element itself go through the shared mouse handler; the label and
                // selection indicator subscribe to the same handler.
                MapData.MouseDown3D += MapDataMouseDown;
            }

            // Adds the label now when labels are requested and the label info is usable.
            RegenerateLabelControls();
        }

        /// <summary>
        /// The map associated with the layer
        /// </summary>
        public MapControlModel Map { get; }

        /// <summary>
        /// The layer that contains this layer
        /// </summary>
        public GroupLayer ParentLayer { get; }

        /// <summary>
        /// The associated unique ID
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The name of the layer
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                // SetProperty returns false for an unchanged value, so no label work is done.
                if (!SetProperty(ref name, value))
                {
                    return;
                }

                // Derived labels are rebuilt so the shown text carries the new name.
                if (automaticLabels)
                {
                    UpdateDefaultLabels();
                }
            }
        }

        /// <summary>
        /// Whether or not the layer uses automatic label generation
        /// </summary>
        public bool AutomaticLabels
        {
            get => automaticLabels;
            private set => SetProperty(ref automaticLabels, value);
        }

        /// <summary>
        /// The attached label with its text and location
        /// </summary>
        public DataLayerLabelInfo LabelInfo
        {
            get => labelInfo;
            set
            {
                // Any assignment, even of the same value, switches to caller-supplied labels, so
                // later Name changes or moves no longer touch the label.
                AutomaticLabels = false;
                if (!SetProperty(ref labelInfo, value))
                {
                    return;
                }

                RegenerateLabelControls();
            }
        }

        /// <summary>
        /// The map data associated with the layer
        /// </summary>
        public Element3D MapData { get; }

        /// <summary>
        /// Whether or not the layer is visible (on map)
        /// </summary>
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                // After Dispose the element has been removed and disposed, so it must not be added
                // back.
                if (isDisposed)
                {
                    return;
                }

                if (!SetProperty(ref isVisible, value))
                {
                    return;
                }

                // Only the element is removed; the label and the selection indicator remain in the
                // content.
                if (!isVisible)
                {
                    Map.MapControl.RealWorldContent.Remove(MapData);
                }
                else
                {
                    // The Contains check keeps the element from being added twice.
                    if (!Map.MapControl.RealWorldContent.Contains(MapData))
                    {
                        Map.MapControl.RealWorldContent.Add(MapData);
                        (MapData as IFloatingOriginScaleControl)?.AdjustTransformToCameraLocalCoordinates();
                    }
                }
            }
        }

        /// <summary>
        /// Whether or not to show labels
        /// </summary>
        public bool ShowLabels
        {
            get => showLabels;
            set
            {
                if (isDisposed)
                {
                    return;
                }

                if (!SetProperty(ref showLabels, value))
                {
                    return;
                }

                // Adds, updates or removes the label to match the new value.
                RegenerateLabelControls();
            }
        }

        /// <summary>
        /// Whether or not the layer is selected
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (!SetProperty(ref isSelected, value))
                {
                    return;
                }

                // The map is told about the change before the indicator is rebuilt.
                Map.HandleLayerSelectionStateChanged(this);
                UpdateSelectionGraphics();
            }
        }

        /// <summary>
        /// Whether or not this layer is a group
        /// </summary>
        public bool IsGroupLayer => false;

        /// <summary>
        /// Returns the extent of the layer
        /// </summary>
        /// <returns>The extent of the layer</returns>
        public BoundingBox GetExtent()
        {
            BoundingBox extent;
            // Library controls report their own bounding box; other elements use their Element3D
            // bounds, passed in min/max pairs per axis.
            if (MapData is ILodControl3DX lodControl)
            {
                extent = lodControl.BoundingBox;
            }
            else
            {
                var minX = MapData.Bounds.Minimum.X;
                var minY = MapData.Bounds.Minimum.Y;
                var minZ = MapData.Bounds.Minimum.Z;
                extent = new BoundingBox(minX, MapData.Bounds.Maximum.X, minY, MapData.Bounds.Maximum.Y, minZ, MapData.Bounds.Maximum.Z);
            }

            // Any coordinate that fails IsValid or exceeds 1e20 in magnitude makes the extent
            // Undefined; e.g. MinX = -3e20 returns Undefined even when the other five values are
            // fine.
            if (!extent.MinX.IsValid() || Math.Abs(extent.MinX) > 1e+20 ||
                !extent.MinY.IsValid() || Math.Abs(extent.MinY) > 1e+20 ||
                !extent.MinZ.IsValid() || Math.Abs(extent.MinZ) > 1e+20 ||
                !extent.MaxX.IsValid() || Math.Abs(extent.MaxX) > 1e+20 ||
                !extent.MaxY.IsValid() || Math.Abs(extent.MaxY) > 1e+20 ||
                !extent.MaxZ.IsValid() || Math.Abs(extent.MaxZ) > 1e+20)
            {
                return BoundingBox.Undefined;
            }

            return extent;
        }

        /// <summary>
        /// Checks run in a fixed order: right button opens the menu, then Ctrl toggles selection,
        /// then Shift toggles transparency; with Ctrl and Shift both held only selection changes.
        /// </summary>
        private void MapDataMouseDown(object sender, RoutedEventArgs e)
        {
            // Don't raise event to other elements
            e.Handled = true;

            // Only handle if controlled by the library
            if (!(MapData is ILodControl3DX manipulatedControl))
            {
                return;
            }

            if (Mouse.RightButton == MouseButtonState.Pressed)
            {
                ShowContextMenu(Map.MapControl);
                return;
            }

            // Select with Ctrl
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                IsSelected = !IsSelected;
                return;
            }

            // Toggle opacity
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // Toggles the opacity override between null and 0.5.
                manipulatedControl.MaterialOpacityOverride = manipulatedControl.MaterialOpacityOverride == null ? 0.5d : null;
            }
        }

        /// <summary>
        /// Always disposes the previous indicator first and then rebuilds it only if selected, so a
        /// shape change gets a fresh indicator that matches the new bounds.
        /// </summary>
        private void UpdateSelectionGraphics()
        {
            if (isDisposed)
            {
                return;
            }

            if (selectionGraphics != null)
            {
                Map.MapControl.RealWorldContent.Remove(selectionGraphics);
                selectionGraphics.Dispose();
                selectionGraphics = null;
            }

            if (!isSelected)
            {
                return;
            }

            // A non-library element or a null indicator leaves nothing drawn even though
            // IsSelected stays true.
            selectionGraphics = ((MapData as ILodControl3DX)?.GenerateSelectionIndicator() as Element3D);
            if (selectionGraphics != null)
            {
                // A click on the indicator acts like a click on the element.
                selectionGraphics.MouseDown3D += MapDataMouseDown;
                Map.MapControl.RealWorldContent.Add(selectionGraphics);
            }
        }

        /// <summary>
        /// Shows a context menu for the data layer
        /// </summary>
        /// <param name="placementTarget">The target for the context menu</param>
        public void ShowContextMenu(UIElement placementTarget)
        {
            // Elements that are not library controls get no menu at all.
            if (!(MapData is ILodControl3DX lodControl))
            {
                return;
            }

            // A new menu is built on every call, so the item headers reflect the current state.
            var contextMenu = new ContextMenu();

            // Selection
            var menuItem = new MenuItem { Header = IsSelected ? "Deselect" : "Select" };
            menuItem.Click += (sender, args) => IsSelected = !IsSelected;
            contextMenu.Items.Add(menuItem);

            // Transparency
            if (lodControl is TubeControl3DX || lodControl is ModelControl3DX)
            {
                menuItem = new MenuItem { Header = lodControl.MaterialOpacityOverride == null ? "Enable Transparency" : "Disable Transparency" };
                menuItem.Click += (sender, args) =>
                {
                    lodControl.MaterialOpacityOverride = lodControl.MaterialOpacityOverride == null ? 0.5d : null;
                };
                contextMenu.Items.Add(menuItem);
            }

            // Following
            if (lodControl is ModelControl3DX)
            {
                menuItem = new MenuItem { Header = Map.FollowedLayer == this ? "Stop Following" : "Follow" };
                menuItem.Click += (sender, args) =>
                {
                    Map.FollowedLayer = Map.FollowedLayer == this ? null : this;
                };
                contextMenu.Items.Add(menuItem);
            }

            // Custom items
            if (menuProvider != null)
            {
                foreach (MenuItem item in menuProvider.GetMenuItems())
                {
                    contextMenu.Items.Add(item);
                }
            }

            contextMenu.PlacementTarget = placementTarget;
            contextMenu.IsOpen = true;
        }

        private void RegenerateLabelControls()
        {
            // Hiding removes the control but keeps it for the next time labels are shown.
            if (!ShowLabels)
            {
                // Remove control if visible
                if (labelControl?.Parent != null)
                {
                    Map.MapControl.RealWorldContent.Remove(labelControl);
                }
                return;
            }
            // With no label info, empty text or an invalid location, nothing is added or changed.
            if (labelInfo == null || string.IsNullOrEmpty(labelInfo.Text) || !labelInfo.Location.IsValid())
            {
                return;
            }

            // An existing control is updated in place rather than recreated.
            if (labelControl != null)
            {
                // Update text and location
                labelControl?.UpdateText(labelInfo.Text, labelInfo.Location);
            }
            else
            {
                // Create new control
                labelControl = new Label3DControl(Map.MapControl, labelInfo.Text, labelInfo.Location);
                // A click on the label acts like a click on the element.
                labelControl.MouseDown3D += MapDataMouseDown;
            }

            // A control removed while labels were hidden has no parent and is added again here;
            // one already shown is not added twice.
            if (labelControl.Parent == null)
            {
                Map.MapControl.RealWorldContent.Add(labelControl);
            }
        }

        /// <summary>
        /// Derives the label: models use their positioning location; tubes use the point halfway
        /// along the path length. Example: path (0,0,0), (3,0,0), (3,4,0) has segments 3 and 4,
        /// total 7, half 3.5; the first segment leaves 0.5, and on the second the factors are 0.875
        /// and 0.125, giving (3, 0.5, 0).
        /// </summary>
        private void UpdateDefaultLabels()
        {
            DataLayerLabelInfo result = null;
            switch (MapData)
            {
                case ModelControl3DX modelControl:
                    result = new DataLayerLabelInfo(name, modelControl.ModelPositioning.Location);
                    break;
                case TubeControl3DX tubeControl:
                    {
                        // Put label at center of polyline
                        var points = tubeControl.GetCurrentPath();
                        if (points.Count >= 2)
                        {
                            var totalLength = Enumerable.Range(0, points.Count - 1).Select(ix => points[ix].DistanceTo(points[ix + 1])).Sum();
                            var labelDistanceFromStart = totalLength / 2;

                            //Locate point at half the length from start or end
                            for (var ix = 0; ix < points.Count - 1; ix++)
                            {
                                var segmentLength = points[ix].DistanceTo(points[ix + 1]);
                                // Zero-length segments are skipped so the factors below never
                                // divide by zero.
                                if (segmentLength == 0)
                                {
                                    continue;
                                }
                                // The test is strict, so a distance equal to the segment length
                                // puts the label exactly on the segment's end point.
                                if (labelDistanceFromStart > segmentLength)
                                {
                                    labelDistanceFromStart -= segmentLength;
                                }
                                else
                                {
                                    var firstFactor = (segmentLength - labelDistanceFromStart) / segmentLength;
                                    var secondFactor = labelDistanceFromStart / segmentLength;
                                    var midPoint = new Point3D(
                                        firstFactor * points[ix].X + secondFactor * points[ix + 1].X,
                                        firstFactor * points[ix].Y + secondFactor * points[ix + 1].Y,
                                        firstFactor * points[ix].Z + secondFactor * points[ix + 1].Z);
                                    result = new DataLayerLabelInfo(name, midPoint);
                                    break;
                                }
                            }
                        }

                        break;
                    }
            }

            // When nothing is derived, the previous labelInfo and its control are left unchanged,
            // for example when a tube path drops below two points.
            if (result == null)
            {
                return;
            }

            // Writes the field directly because the LabelInfo setter would switch derivation off,
            // then raises the change notification by hand.
            labelInfo = result;
            NotifyOfPropertyChange(() => LabelInfo);
            RegenerateLabelControls();
        }

        /// <summary>
        /// Disposes the data layer and its Element3Ds
        /// </summary>
        public void Dispose()
        {
            // Repeated calls return at once.
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;

            // The layer first removes itself from its parent, if it has one.
            ParentLayer?.RemoveChildLayer(this);

            if (labelControl != null && Map.MapControl.RealWorldContent.Contains(labelControl))
            {
                Map.MapControl.RealWorldContent.Remove(labelControl);
            }

            // The layer owns MapData: it is removed from the scene and disposed here.
            Map.MapControl.RealWorldContent.Remove(MapData);
            MapData.Dispose();

            if (selectionGraphics != null)
            {
                Map.MapControl.RealWorldContent.Remove(selectionGraphics);
                selectionGraphics.Dispose();
                selectionGraphics = null;
            }
        }
    }
}
