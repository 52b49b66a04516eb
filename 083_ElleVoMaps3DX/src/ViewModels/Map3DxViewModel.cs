/*
 * Hosts a 3D map as a tool pane whose map model comes from the control inside the attached view.
 * When the view first loads, the model gets the pane's config path, loads its config and joins the
 * shared map collection. On close, it saves the config, leaves the collection and is disposed with
 * the view.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Maps3DX.Data;
using ElleVo.Maps3DX.Views;
using System.ComponentModel.Composition;
using System.Windows;

namespace ElleVo.Maps3DX.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class Map3DxViewModel : Tool
    {
        /// <summary>
        /// Starts as a floating window; SetPaneLocation changes what PreferredLocation reports.
        /// </summary>
        PaneLocation loc = PaneLocation.FloatingWindow;
        MapControlModel map3D;
        Map3DxView mapView;
        /// <summary>
        /// Set after the first Loaded, so the map is registered only once even if WPF raises Loaded
        /// again.
        /// </summary>
        bool isLoaded = false;

        public Map3DxViewModel()
        {
            DisplayName = "3Dx Map";
        }
        ~Map3DxViewModel()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        protected override void OnViewAttached(object view, object context)
        {
            // Any other view type is ignored, which leaves Map3D null.
            mapView = view as Map3DxView;
            if (mapView != null)
            {
                mapView.Loaded += MapViewLoaded;
                Map3D = mapView.mapControl.ViewModel;
            }
            base.OnViewAttached(view, context);
        }

        protected override void OnActivate()
        {
            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            // Deactivation without closing keeps the map and view alive.
            if (close)
            {
                if (map3D != null)
                {
                    map3D.SaveConfig();
                    Map3DxCollection.Instance.Remove(map3D);
                    map3D.Dispose();
                }
                if (mapView != null)
                {
                    mapView.Loaded -= MapViewLoaded;
                    mapView.Dispose();
                }
            }
            base.OnDeactivate(close);
        }

        public override PaneLocation PreferredLocation
        {
            get { return loc; }
        }

        public void SetPaneLocation(PaneLocation loc)
        {
            this.loc = loc;
        }

        private void MapViewLoaded(object source, RoutedEventArgs e)
        {
            if (isLoaded)
                return;
            // The path is set first because LoadConfig reads it.
            map3D.ConfigFilePath = this.ConfigFilePath;
            map3D.LoadConfig();
            Map3DxCollection.Instance.Add(map3D);
            isLoaded = true;
        }

        public MapControlModel Map3D
        {
            get { return map3D; }
            set
            {
                map3D = value;
                NotifyOfPropertyChange("Map3D");
            }
        }
    }
}
