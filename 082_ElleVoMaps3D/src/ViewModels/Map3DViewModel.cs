/*
 * Hosts a 3D map as a dockable tool and ties its lifetime to the view and a contextual ribbon tab.
 * On initialize it adds the tab if a ribbon service is available. When the view attaches, it takes
 * the view's map and waits for the view's first Loaded event. On that event it links the tab and
 * map, loads the map's config and adds the map to the shared Map3DCollection. On close it removes
 * and disposes the map and unsubscribes from Loaded.
 */
using Caliburn.Micro;
using ElleVo.Documents;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Geodetics;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.Views;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using System.ComponentModel.Composition;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.Maps3D.ViewModels
{
    /// <summary>
    /// With the NonShared policy, each MEF import creates a new instance, so each open tool has its
    /// own map.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class Map3DViewModel : Tool
    {
        #region Constructors

        public
        Map3DViewModel()
        {
            DisplayName = "3D Map";
        }

        ~Map3DViewModel()
        {
        }

        #endregion

        #region Caliburn.Micro Event Handlers

        protected override void OnInitialize()
        {
            var ribbon = IoC.Get<IRibbon>();

            // Without a ribbon the tab stays null, and the activate, deactivate and load steps
            // then skip it.
            if (ribbon != null)
            {
                this.contextualTab = new ContextualTabViewModel();
                ribbon.Add(this.contextualTab.ContextualTabGroupData);
            }

            base.OnInitialize();
        }

        protected override void OnViewAttached(object view, object context)
        {
            // Only a Map3DView is handled; any other view leaves the map unset and no Loaded
            // handler attached.
            this.mapView = view as Map3DView;

            if (this.mapView != null)
            {
                this.mapView.Loaded += this.MapViewLoaded;

                this.Map3D = this.mapView.Map3D;
            }

            base.OnViewAttached(view, context);
        }

        protected override void OnActivate()
        {
            if (this.contextualTab != null)
            {
                this.contextualTab.Activate();
            }

            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            if (this.contextualTab != null)
            {
                this.contextualTab.Deactivate(close);
            }

            if (close)
            {
                if (this.map3D != null)
                {
                    Map3DCollection.Instance.Remove(this.map3D);

                    this.map3D.Dispose();
                }

                if (this.mapView != null)
                {
                    this.mapView.Loaded -= this.MapViewLoaded;
                }
            }

            base.OnDeactivate(close);
        }

        #endregion

        #region PaneLocation

        /// <summary>
        /// Floating is used until SetPaneLocation gives another location.
        /// </summary>
        private PaneLocation loc = PaneLocation.Floating;

        public
        override PaneLocation PreferredLocation
        {
            get { return this.loc; }
        }

        public
        void
        SetPaneLocation(PaneLocation loc)
        {
            this.loc = loc;
        }

        #endregion

        #region Private Events

        private
        void
        MapViewLoaded(object source, RoutedEventArgs e)
        {
            // WPF can raise Loaded again when the view is re-attached to the visual tree, so the
            // flag keeps setup to one run.
            if (this.isLoaded)
            {
                return;
            }

            if (this.contextualTab != null)
            {
                this.contextualTab.Map3D = this.map3D;
                this.map3D.ToolsLayer = this.contextualTab.ToolsLayer;
            }

            // The config path is set before LoadConfig, and the map is added to the collection
            // only after its config is loaded.
            this.map3D.ConfigFilePath = this.ConfigFilePath;
            this.map3D.LoadConfig();
            Map3DCollection.Instance.Add(this.map3D);

            this.map3D.OnLoaded();

            this.isLoaded = true;
        }

        #endregion

        #region Public Properties

        public Map3D Map3D
        {
            get { return this.map3D; }
            set
            {
                this.map3D = value;
                NotifyOfPropertyChange("Map3D");
            }
        }
        #endregion

        #region Private Members

        private Map3D map3D;

        private ContextualTabViewModel contextualTab;

        private Map3DView mapView;
        private bool isLoaded;

        #endregion

    }

}
