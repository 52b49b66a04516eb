/*
 * Drives one map tool window. It takes its Map from the attached view, registers the map with the
 * shared map collection and adds a contextual ribbon tab. It relays map events as property-change
 * notifications for bindings such as follow state, tool selection, north arrow and cursor
 * coordinate. Setup happens in OnViewAttached, after which Map is available. A closing
 * deactivation reverses it: it saves config, removes the tab, unsubscribes, removes and disposes
 * the map, and releases the view. Because Map is read through the view, it is null before the view
 * is attached and after close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

using Caliburn.Micro;

using ElleVo.Common.Coordinates;
using ElleVo.Common.ViewModel;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.Framework;
using ElleVo.Framework.Services;

namespace ElleVo.Maps.ViewModels
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so each map window gets its own view
    /// model and map.
    /// </summary>
    [Export(typeof(MapViewModel)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class MapViewModel : Tool
    {
        #region Private Members
        ContextualTabViewModel contextualTab = null;
        /// <summary>
        /// Floating until SetPaneLocation or the WithPaneLocation extension changes it; exposed as
        /// PreferredLocation.
        /// </summary>
        PaneLocation paneLoc = PaneLocation.Floating;
        /// <summary>
        /// Holds the ribbon tab that was selected when this view model last activated; deactivation
        /// selects it again.
        /// </summary>
        TabData previousTab = null;

        [Import] IRibbon Ribbon { get; set; }

        #endregion  // Private Members

        #region Public Members
        /// <summary>
        /// Starts as Projected2D.Invalid and is replaced from the map on each display-coordinate
        /// event.
        /// </summary>
        public Projected2D DisplayCoordinate { get; set; } = Projected2D.Invalid;

        #endregion  // Public Members

        #region Constructor
        public MapViewModel()
        {
            DisplayName = "Map";
        }
        #endregion  // Constructor

        #region Overrides

        protected override void OnViewAttached(object view, object context)
        {
            // Only a MapView triggers setup; any other view goes straight to the base.
            if (view is Views.MapView right)
            {
                MapView = right;

                // The view (MapView) is attached after the property ConfigFilePath was set
                // so Map needs to load into config here.
                Map.ConfigFilePath = ConfigFilePath;
                Map.LoadConfig();

                // Add to maps collection
                MapCollection.Instance.EnsureUniqueId(Map);
                // The id is made unique first, then the map joins the shared collection; close
                // removes it again.
                MapCollection.Instance.Add(Map);

                Map.OnLoaded();

                // Add contextual ribbon tab
                if (Ribbon != null)
                {
                    contextualTab = ContextualTabViewModel.Create(this);
                    if (contextualTab != null)
                    {
                        Ribbon.Add(contextualTab.ContextualTabGroupData);
                        // If the window was already active when the view attached, OnActivate ran
                        // with no tab to activate, so the tab is activated here.
                        if (IsActive)
                            contextualTab.Activate();
                    }
                }

                // Each handler subscribed here is unsubscribed on close, in the same order.
                Map.CenteringOptionChanged          += OnMapCenteringOptionChanged;
                Map.BackgroundColorChanged          += OnMapBackgroundColorChanged;
                Map.Viewport.ToolsLayer.SelectedToolChanged += OnSelectedToolChanged;

                Map.ViewportRectChanged             += OnViewportRectChanged;
                Map.DiplayCoordinateChanged         += OnMapDiplayCoordinateChanged;
            }

            base.OnViewAttached(view, context);
        }

        protected override void OnActivate()
        {
            // Records the ribbon tab selected before this window's tab is activated, so
            // deactivation can select it again.
            previousTab = Ribbon?.Tabs.FirstOrDefault(i => i.IsSelected);
            contextualTab?.Activate();

            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            contextualTab?.Deactivate(close);

            if (previousTab != null)
                previousTab.IsSelected = true;
            previousTab = null;

            // Full teardown happens only on close; a plain deactivation only deactivates the tab
            // and restores the previous ribbon tab.
            if (close && Map != null)
            {
                // Saved first, while the map is still in the collection and not yet disposed.
                Map.SaveConfig();

                //Remove ribbon tabs
                if (Ribbon != null && contextualTab != null)
                {
                    Ribbon.Remove(contextualTab.ContextualTabGroupData);
                    contextualTab = null;
                }

                // Mirrors the subscriptions in OnViewAttached, so these handlers stop receiving
                // events from this map.
                Map.CenteringOptionChanged              -= OnMapCenteringOptionChanged;
                Map.BackgroundColorChanged              -= OnMapBackgroundColorChanged;
                Map.Viewport.ToolsLayer.SelectedToolChanged -= OnSelectedToolChanged;

                Map.ViewportRectChanged                 -= OnViewportRectChanged;
                Map.DiplayCoordinateChanged             -= OnMapDiplayCoordinateChanged;

                MapCollection.Instance.Remove(Map);
                Map.Dispose();

                MapView?.Cleanup();
                // Clearing the view also makes Map null, because Map is read through it.
                MapView = null;
            }

            base.OnDeactivate(close);
        }

        public override PaneLocation PreferredLocation => paneLoc;
        #endregion  // Overrides

        #region Helpers
        public void SetPaneLocation(PaneLocation loc) => paneLoc = loc;
        #endregion  // Helpers

        #region Private Methods
        Views.IMapView MapView { get; set; }
        #endregion  // Private Methods

        #region Public Methods

        public Map               Map                    => MapView?.Map;
        public SolidColorBrush   RulerBrushColour       => Map.GridStroke;
        public bool              IsFollow { get => Map.IsFollow; set => Map.IsFollow = value; }

        public Brush ToggleFollowingForeground
        {
            get
            {
                if (!Map.IsFollow)
                    return Brushes.Red;
                else
                    return Brushes.Green;
            }
        }

        public string ToggleFollowToolTip
        {
            get
            {
                if (Map == null)
                    return "-";

                string followedEntity;

                // Chooses which names to show: both tracked items if each is set and named,
                // otherwise whichever one is. E.g. items A and B while following give "Following A
                // and B. Click to disable."
                if (Map.TrackItem != MapEntity.None
                    && Map.TrackItem?.UniqueName != null
                    && Map.SecondaryTrackItem != MapEntity.None
                    && Map.SecondaryTrackItem?.UniqueName != null)
                {
                    followedEntity = Map.TrackItem?.UniqueName.Name + " and " +
                                Map.SecondaryTrackItem?.UniqueName.Name;
                }
                else if (Map.TrackItem != MapEntity.None
                         && Map.TrackItem?.UniqueName != null)
                {
                    followedEntity = Map.TrackItem?.UniqueName.Name;
                }
                else if (Map.SecondaryTrackItem != MapEntity.None
                         && Map.SecondaryTrackItem?.UniqueName != null)
                {
                    followedEntity = Map.SecondaryTrackItem?.UniqueName.Name;
                }
                else
                    return "Currently not setup to follow";

                if (Map.IsFollow == false)
                    return "Click to follow " + followedEntity;
                else
                    return "Following " + followedEntity + ". Click to disable.";
            }
        }

        /// <summary>
        /// Negated so the arrow counter-rotates against the window: a rotation of 30 degrees gives
        /// -30. With no map the value is 0.
        /// </summary>
        public double NorthArrowRotation => -(Map?.WindowRotation.DecimalDegrees ?? 0);

        // RadioButtons Bind to these properties
        public bool IsPanTool                   { get => Map.Viewport.ToolsLayer.PanTool.IsSelected;            set => Map.Viewport.ToolsLayer.PanTool.IsSelected = value; }
        public bool IsZoomWindowTool            { get => Map.Viewport.ToolsLayer.ZoomWindowTool.IsSelected;     set => Map.Viewport.ToolsLayer.ZoomWindowTool.IsSelected = value; }
        public bool IsSinglePointTool           { get => Map.Viewport.ToolsLayer.SinglePointTool.IsSelected;    set => Map.Viewport.ToolsLayer.SinglePointTool.IsSelected = value; }
        public bool IsMultiPointTool            { get => Map.Viewport.ToolsLayer.MultiPointTool.IsSelected;     set => Map.Viewport.ToolsLayer.MultiPointTool.IsSelected = value; }
        public bool IsRulerTool                 { get => Map.Viewport.ToolsLayer.RulerTool.IsSelected;          set => Map.Viewport.ToolsLayer.RulerTool.IsSelected = value; }
        public bool IsMultiRulerTool            { get => Map.Viewport.ToolsLayer.MultiRulerTool.IsSelected;     set => Map.Viewport.ToolsLayer.MultiRulerTool.IsSelected = value; }
        public bool IsSharedRulerTool           { get => Map.Viewport.ToolsLayer.SharedRulerTool.IsSelected;    set => Map.Viewport.ToolsLayer.SharedRulerTool.IsSelected = value; }
        public bool IsRadiusTool                { get => Map.Viewport.ToolsLayer.RadiusTool.IsSelected;         set => Map.Viewport.ToolsLayer.RadiusTool.IsSelected = value; }
        public bool IsMultiRadiusTool           { get => Map.Viewport.ToolsLayer.MultiRadiusTool.IsSelected;    set => Map.Viewport.ToolsLayer.MultiRadiusTool.IsSelected = value; }
        public bool IsSharedRadiusTool          { get => Map.Viewport.ToolsLayer.SharedRadiusTool.IsSelected;   set => Map.Viewport.ToolsLayer.SharedRadiusTool.IsSelected = value; }

        public void ClearToolsLayer() => Map.Viewport.ToolsLayer.ClearTools();


        public void SaveMapAs()
        {
            try
            {
                // Any exception from saving is shown to the user in a message box instead of
                // propagating.
                Map.SaveAs();
            }
            catch (Exception e)
            {
                ElleVo.Framework.MessageBox.Show(e.Message);
            } 
        }

        public void ZoomIn()    => Map?.ZoomIn();
        public void ZoomOut()   => Map?.ZoomOut();

        public IEnumerable<IResult> ConfigureMap()
        {
            // Returns null when no map is attached.
            return Map?.ConfigureMap();
        }

        public IEnumerable<IResult> ConfigureLayers()
        {
            return Map.ConfigureLayers();
        }

        void OnSelectedToolChanged(object sender, EventArgs e)
        {
            // All ten tool properties are refreshed, because the event arguments do not say which
            // tool changed.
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

        void OnMapCenteringOptionChanged(object sender, EventArgs e)
        {
            NotifyOfPropertyChange(nameof(IsFollow));
            NotifyOfPropertyChange(nameof(ToggleFollowingForeground));
            NotifyOfPropertyChange(nameof(ToggleFollowToolTip));
        }

        void OnMapBackgroundColorChanged(object sender, EventArgs e)
        {
            NotifyOfPropertyChange(nameof(RulerBrushColour));
        }

        void OnViewportRectChanged(object sender, EventArgs e)
        {
            try
            {
                // Exceptions from updating the scale bar or north arrow are swallowed, so a failed
                // refresh does not propagate out of the map's event.
                UpdateScaleBar();
                NotifyOfPropertyChange(nameof(NorthArrowRotation));
            }
            catch
            { }
        }

        public Visibility DisplayCoordinateVisibility
        {
            get
            {
                // Collapsed while the coordinate is invalid or while the map's toolbar is hidden.
                if (!DisplayCoordinate.IsValid || !Map.ShowToolbar)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        void OnMapDiplayCoordinateChanged(object sender, EventArgs e)
        {
            // Copies the map's coordinate, then refreshes both the coordinate and the visibility
            // that depends on it.
            DisplayCoordinate = Map.DisplayCoordinate;
            NotifyOfPropertyChange(nameof(DisplayCoordinate));
            NotifyOfPropertyChange(nameof(DisplayCoordinateVisibility));
        }
        /// <summary>
        /// Does nothing when no view is attached.
        /// </summary>
        void UpdateScaleBar() => MapView?.UpdateScaleBar();


        #endregion  // Public Methods
    }
}
