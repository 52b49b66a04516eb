/*
 * Builds a map view for the USBL calibration screen and drives a map view model for it by hand
 * instead of through the usual screen lifecycle. The constructor stores the rotation and center,
 * and CreateMap then reads them to set up a MapView. SetupMap attaches a MapViewModelHelper, hides
 * the view's menu stack through reflection, and applies a black background with a
 * longitude/latitude grid. MapViewModelHelper sets its config path through reflection, then runs
 * the base model's initialize and view-attach hooks. Dispose later calls the helper's Close to
 * deactivate it.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.Calculations;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Maps.Views;

namespace ElleVo.UsblCal.ViewModels
{
    public class InteractiveMapViewModel : Tool, IDisposable
    {
        MapViewModelHelper mapViewModelHelper;

        private string metrologyCalcName;

        private Map map;

        public InteractiveMapViewModel (Angle mapRotation, string metrologyCalcName, Projected2D defaultMapCenter)
        {
            // These must be assigned before Initialize, because CreateMap reads MapRotation and
            // DefaultMapCenter once while building the view. Later changes to these properties are
            // not pushed to the view by the code here.
            this.MapRotation = mapRotation;
            this.metrologyCalcName = metrologyCalcName;
            this.DefaultMapCenter = defaultMapCenter;
            Initialize();
        }

        public Map Map
        {
            get => map;
            set
            {
                map = value;
                NotifyOfPropertyChange(nameof(Map));
            }
        }

        public MapView MapView { get; set; }

        public Angle MapRotation { get; set; }

        public Projected2D DefaultMapCenter { get; set; }

        private void Initialize ()
        {
            MapView = CreateMap ();

            SetupMap (MapView);
        }

        private MapView CreateMap ()
        {
            var mapView = new MapView ();
            mapView.Map.Tag = "UsblCal";
            mapView.Map.WindowRotation = MapRotation;
            mapView.Map.WindowCenter = Projection.ProjectToMap(DefaultMapCenter);
            return mapView;
        }

        private void SetupMap(MapView mapView)
        {
            // Any failure during setup is only written to the trace output, so construction still
            // completes and the caller gets a view whose setup may be partial.
            try
            {
                // The helper is kept in a field so Dispose can close it. If this constructor
                // throws, the field stays null and Dispose does nothing.
                mapViewModelHelper = new MapViewModelHelper();
                mapViewModelHelper.Initialize(mapView);

                MenuStackOff(mapView);

                // This configure view model is built on the map only to set its grid display and
                // background, and it is not kept afterwards.
                var vm = new ElleVo.Maps.ViewModels.ConfigureMapViewModel(mapView.Map);
                if (vm != null)
                {
                    vm.MapGridDisplayType = MapGridDisplayType.RectangularLongitudeLatitude;
                    vm.BackgroundColor = System.Windows.Media.Colors.Black;
                }

                // Forces a redraw so the new grid and background show.
                mapView.InvalidateVisual();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error in USBL cal map: " + ex.Message);
            }
        }

        private void MenuStackOff(MapView mapView)
        {
            try
            {
                // If the field is missing, null or not a StackPanel, the resulting exception is
                // swallowed below and the menu stays visible.
                var menuStack = GetInstanceField(typeof(MapView), mapView, "MenuStack") as StackPanel;
                menuStack.Visibility = Visibility.Collapsed;
            }
            catch
            { }
        }

        private void SetEntityAttributes (Visual entity, SolidColorBrush brush, int size, double opacity)
        {
            if (entity == null)
                return;
        }

        /// <summary>
        /// Hack to retrieve protected map member
        /// </summary>
        public static object GetInstanceField (Type type, object instance, string fieldName)
        {
            // Searching instance and static, public and non-public members lets a non-public field
            // be read. If no field has that name, GetField returns null and the next line throws.
            BindingFlags bindFlags = BindingFlags.Instance
                | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

            FieldInfo field = type.GetField (fieldName, bindFlags);

            return field.GetValue (instance);
        }

        public static void SetInstanceProperty (Type type, object instance, string name, object value)
        {
            BindingFlags bindFlags = BindingFlags.Instance
              | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

            PropertyInfo pi = type.GetProperty (name, bindFlags);
            // Passing Instance and NonPublic to SetValue lets a non-public setter run. A missing
            // property leaves pi null, so this line throws.
            pi.SetValue (instance, value, BindingFlags.Instance | BindingFlags.NonPublic, null, null, null);
        }

        public override PaneLocation PreferredLocation => PaneLocation.Bottom;

        public void Dispose()
        {
            if (mapViewModelHelper != null)
                mapViewModelHelper.Close();
        }
    }

    /// <summary>
    /// Subclasses MapViewModel so that its protected lifecycle hooks can be called from Initialize
    /// and Close.
    /// </summary>
    public class MapViewModelHelper : MapViewModel
    {
        public MapViewModelHelper() : base()
        {

        }

        public void Initialize(MapView view)
        {
            // The config path is set before OnInitialize so it is already in place when
            // initialization runs. Here string.Format always gives Map_0.xml.
            InteractiveMapViewModel.SetInstanceProperty(typeof(LayoutItemBase), this, "ConfigFilePath", string.Format("Map_{0}.xml", 0));
            OnInitialize();
            OnViewAttached(view, null);
        }

        public void Close()
        {
            // Passing true deactivates the model as a close rather than a temporary deactivation.
            OnDeactivate(true);
        }
    }
}
