/*
 * Hosts a map control as a Caliburn.Micro screen exported through MEF as ILocalMap, with a new
 * instance for each import. The constructor creates the Map. When a view implementing IMapView
 * attaches, the map is handed to it and the map's events are subscribed, and each handler raises
 * change notifications for the bound properties that depend on that event. Tool toggles, follow
 * state and zoom commands pass straight through to the Map. A closing deactivation disposes the
 * map and cleans up the view, and AddCadLayer adds CAD entities under one lazily created root
 * layer, returning a handle that removes them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.Common.Cad;
using ElleVo.Common.Cad.SpatialIndex;
using ElleVo.Common.Coordinates;
using ElleVo.Maps.Views;

namespace ElleVo.Maps.ViewModels
{
    [Export(typeof(ILocalMap))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LocalMapViewModel : Screen, ILocalMap
    {
        public LocalMapViewModel()
        {
            DisplayName = "Map";
            // Focusable lets the map take keyboard focus, and ClipToBounds keeps its drawing
            // inside its own bounds.
            Map = new Map
            {
                Focusable = true,
                ClipToBounds = true
            };
        }

        /// <inheritdoc />
        protected override void OnViewAttached(object view, object context)
        {
            // Only a view implementing IMapView receives the map and the event hookups; any other
            // view goes to the base class without them.
            if (view is IMapView mapView)
            {
                MapView = mapView;

                MapView.SetMap(Map);

                //Assign AFTER loaded!
                Map.UpdateDpi();
                // These subscriptions keep the bound properties current; without them the follow
                // button, ruler brush, tool toggles, scale bar and coordinate display would not
                // refresh.
                Map.CenteringOptionChanged += OnMapCenteringOptionChanged;
                Map.BackgroundColorChanged += OnMapBackgroundColorChanged;
                Map.Viewport.ToolsLayer.SelectedToolChanged += OnSelectedToolChanged;
                Map.ViewportRectChanged += OnViewportRectChanged;
                Map.DiplayCoordinateChanged += OnMapDiplayCoordinateChanged;
            }
            base.OnViewAttached(view, context);
        }

        /// <summary>
        /// Releases native resources that were not handled by the corresponding VM
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            // Only a closing deactivation releases resources, so a plain deactivation keeps the
            // map; afterwards MapView is null, which the viewport handler below allows for.
            if (close && Map != null)
            {
                Map.Dispose();
                MapView.Cleanup();
                MapView = null;
            }

            base.OnDeactivate(close);
        }

        private IMapView MapView { get; set; }

        public Map Map { get; }

        /// <summary>
        /// Recomputed on each read; OnMapBackgroundColorChanged raises its notification so the
        /// brush follows the background.
        /// </summary>
        public SolidColorBrush RulerBrushColour => Map.GetContrastingBrush();

        public bool IsFollow
        {
            get => Map.IsFollow;
            set => Map.IsFollow = value;
        }

        /// <summary>
        /// Green while following, red otherwise.
        /// </summary>
        public Brush ToggleFollowingForeground => Map.IsFollow ? Brushes.Green : Brushes.Red;

        public string ToggleFollowToolTip
        {
            get
            {
                if (Map == null)
                    return "-";

                string target;
                // Builds the target text from the track items that are set, meaning not
                // MapEntity.None and with a UniqueName: with both set it reads "A and B", with one
                // set it is just that name, and with neither the method returns the not-set-up
                // message whatever IsFollow is.
                if (Map.TrackItem != MapEntity.None && Map.TrackItem?.UniqueName != null
                    && Map.SecondaryTrackItem != MapEntity.None && Map.SecondaryTrackItem?.UniqueName != null)
                    target = Map.TrackItem?.UniqueName.Name
                             + " and "
                             + Map.SecondaryTrackItem?.UniqueName.Name;
                else if (Map.TrackItem != MapEntity.None && Map.TrackItem?.UniqueName != null)
                    target = Map.TrackItem?.UniqueName.Name;
                else if (Map.SecondaryTrackItem != MapEntity.None && Map.SecondaryTrackItem?.UniqueName != null)
                    target = Map.SecondaryTrackItem?.UniqueName.Name;
                else
                    return "Currently not setup to follow";

                // For example, with target "A and B" and following on, this gives "Following A and
                // B. Click to disable."
                return Map.IsFollow
                    ? $"Following {target}. Click to disable."
                    : $"Click to follow {target}";
            }
        }

        /// <summary>
        /// Negates the window rotation so the arrow turns against the map, e.g. a rotation of 30
        /// degrees gives -30; with no map it is 0.
        /// </summary>
        public double NorthArrowRotation => -(Map?.WindowRotation.DecimalDegrees ?? 0d);

        /// <summary>
        /// Each tool flag reads and writes the IsSelected state of one tool on the tools layer;
        /// OnSelectedToolChanged refreshes all of them together.
        /// </summary>
        public bool IsPanTool
        {
            get => Map.Viewport.ToolsLayer.PanTool.IsSelected;
            set => Map.Viewport.ToolsLayer.PanTool.IsSelected = value;
        }

        public bool IsZoomWindowTool
        {
            get => Map.Viewport.ToolsLayer.ZoomWindowTool.IsSelected;
            set => Map.Viewport.ToolsLayer.ZoomWindowTool.IsSelected = value;
        }

        public bool IsSinglePointTool
        {
            get => Map.Viewport.ToolsLayer.SinglePointTool.IsSelected;
            set => Map.Viewport.ToolsLayer.SinglePointTool.IsSelected = value;
        }

        public bool IsMultiPointTool
        {
            get => Map.Viewport.ToolsLayer.MultiPointTool.IsSelected;
            set => Map.Viewport.ToolsLayer.MultiPointTool.IsSelected = value;
        }

        public bool IsRulerTool
        {
            get => Map.Viewport.ToolsLayer.RulerTool.IsSelected;
            set => Map.Viewport.ToolsLayer.RulerTool.IsSelected = value;
        }

        public bool IsMultiRulerTool
        {
            get => Map.Viewport.ToolsLayer.MultiRulerTool.IsSelected;
            set => Map.Viewport.ToolsLayer.MultiRulerTool.IsSelected = value;
        }

        public bool IsSharedRulerTool
        {
            get => Map.Viewport.ToolsLayer.SharedRulerTool.IsSelected;
            set => Map.Viewport.ToolsLayer.SharedRulerTool.IsSelected = value;
        }

        public bool IsRadiusTool
        {
            get => Map.Viewport.ToolsLayer.RadiusTool.IsSelected;
            set => Map.Viewport.ToolsLayer.RadiusTool.IsSelected = value;
        }

        public bool IsMultiRadiusTool
        {
            get => Map.Viewport.ToolsLayer.MultiRadiusTool.IsSelected;
            set => Map.Viewport.ToolsLayer.MultiRadiusTool.IsSelected = value;
        }

        public bool IsSharedRadiusTool
        {
            get => Map.Viewport.ToolsLayer.SharedRadiusTool.IsSelected;
            set => Map.Viewport.ToolsLayer.SharedRadiusTool.IsSelected = value;
        }

        public void ClearToolsLayer() => Map.Viewport.ToolsLayer.ClearTools();

        public void ZoomIn()
        {
            Map?.ZoomIn();
        }

        public void ZoomOut()
        {
            Map?.ZoomOut();
        }

        /// <summary>
        /// Returns null when Map is null, otherwise the map's sequence of results.
        /// </summary>
        public IEnumerable<IResult> ConfigureMap()
        {
            return Map?.ConfigureMap();
        }

        public IEnumerable<IResult> ConfigureLayers()
        {
            return Map.ConfigureLayers();
        }

        /// <summary>
        /// The event carries no detail of which tool changed, so every tool flag is re-notified.
        /// </summary>
        private void OnSelectedToolChanged(object sender, EventArgs e)
        {
            NotifyOfPropertyChange(nameof(IsPanTool));
            NotifyOfPropertyChange(nameof(IsZoomWindowTool));
            NotifyOfPropertyChange(nameof(IsSinglePointTool));
            NotifyOfPropertyChange(nameof(IsMultiPointTool));
            NotifyOfPropertyChange(nameof(IsRulerTool));
            NotifyOfPropertyChange(nameof(IsMultiRulerTool));
            NotifyOfPropertyChange(nameof(IsSharedRulerTool));
            NotifyOfPropertyChange(nameof(IsRadiusTool));
            NotifyOfPropertyChange(nameof(IsMultiRadiusTool));
            NotifyOfPropertyChange(nameof(IsSharedRadiusTool));
        }

        /// <summary>
        /// The follow flag, its color and its tooltip all derive from the map's follow state, so
        /// all three are refreshed.
        /// </summary>
        private void OnMapCenteringOptionChanged(object sender, EventArgs e)
        {
            NotifyOfPropertyChange(nameof(IsFollow));
            NotifyOfPropertyChange(nameof(ToggleFollowingForeground));
            NotifyOfPropertyChange(nameof(ToggleFollowToolTip));
        }

        private void OnMapBackgroundColorChanged(object sender, EventArgs e)
        {
            NotifyOfPropertyChange(nameof(RulerBrushColour));
        }

        private void OnViewportRectChanged(object sender, EventArgs e)
        {
            try
            {
                // The null-conditional call skips the update once OnDeactivate has cleared
                // MapView.
                MapView?.UpdateScaleBar();
            }
            catch
            {
                //window is closing/mapview.CleanUp is already set to NULL
            }
        }

        public Visibility DisplayCoordinateVisibility
        {
            get
            {
                // Collapsed when the coordinate is invalid or the map's toolbar is off, visible
                // otherwise.
                if (!DisplayCoordinate.IsValid || !Map.ShowToolbar)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        public Projected2D DisplayCoordinate { get; set; } = Projected2D.Invalid;

        private void OnMapDiplayCoordinateChanged(object sender, EventArgs e)
        {
            // The coordinate is copied from the map before both notifications, so the visibility
            // getter reads the new value.
            DisplayCoordinate = Map.DisplayCoordinate;
            NotifyOfPropertyChange(nameof(DisplayCoordinate));
            NotifyOfPropertyChange(nameof(DisplayCoordinateVisibility));
        }

        public IDisposable AddCadLayer(ISpatialIndex<SpatialEntity<AutoCadEntity>> entities,
                                       string layerName, Color color, double thickness)
        {
            // The root layer is created and added to the viewport on the first call only; later
            // CAD layers share it.
            if (rootLayer == null)
            {
                rootLayer = Map.Viewport.CreateMapLayer("Root");
                Map.Viewport.AddLayer(rootLayer);
            }

            // Disposing the returned handle removes this CAD layer from the root layer, which
            // itself stays.
            return CadEntityLayer.Create(rootLayer, entities, layerName, color, thickness);
        }

        private MapLayer rootLayer;

        /// <summary>
        /// Handle for one CAD entity layer; it can only be made through Create, and Dispose removes
        /// the layer that Create added.
        /// </summary>
        private class CadEntityLayer : IDisposable
        {
            public static CadEntityLayer Create(MapLayer mapLayer, 
                                                ISpatialIndex<SpatialEntity<AutoCadEntity>> entities,
                                                string layerName, Color color, double thickness)
            {
                // Each call creates a new entity layer with a new Guid, even when the layer name
                // repeats.
                var entityLayer = mapLayer.CreateEntityLayer(layerName, Guid.NewGuid());
                mapLayer.AddLayer(entityLayer);

                var cadLayerEntity = new CadLayerEntity(entityLayer.Map, entities)
                {
                    OverridePenFactory = new ConstantPenFactory(new SolidColorBrush(color), thickness, null,
                                                                PenLineCap.Flat, PenLineCap.Flat, PenLineCap.Square,
                                                                PenLineJoin.Miter, 10)
                };

                // Culls against the layer's current cull rectangle before the visual is added,
                // then zooms the map to the entities' world bounds so the new layer is in view.
                cadLayerEntity.Cull(entityLayer.CullRect);
                entityLayer.AddVisual(cadLayerEntity);
                entityLayer.Map.ZoomWindow(cadLayerEntity.WorldRect);

                return new CadEntityLayer { entityLayer = entityLayer, mapLayer = mapLayer };
            }

            private CadEntityLayer() { }

            public void Dispose()
            {
                mapLayer.RemoveLayer(entityLayer, true);
            }

            private MapEntityLayer entityLayer;
            private MapLayer mapLayer;
        }
    }
}
