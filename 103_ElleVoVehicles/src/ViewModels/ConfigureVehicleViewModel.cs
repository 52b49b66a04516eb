/*
 * Edits one vehicle through a set of page view models held by this conductor, each page bound to
 * the same vehicle or one of its parts. Every page is built without dialog buttons and with
 * SaveOnDeactivate set, so leaving a page saves it. The calculation and data pages exist only for
 * a RealTimeVehicle that allows editing its calculation. Change checks, saves and reverts here act
 * only on the active page. A save that changes something marks the vehicle updated and raises its
 * config-changed notification.
 */
using ElleVo.Common;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.NavViewCore.Visualizations.ViewModels;
using ElleVo.Vehicles.Models;
using Xceed.Wpf.Toolkit;

namespace ElleVo.Vehicles.ViewModels
{
    public class ConfigureVehicleViewModel : SaveableScreenConductor
    {
        /// <summary>
        /// The vehicle every page edits, and the one flagged and notified after a save.
        /// </summary>
        private readonly Vehicle vehicle;
        /// <summary>
        /// Local copy of the vehicle name, taken at construction and used to raise change
        /// notifications.
        /// </summary>
        private string name;

        public ConfigureVehicleViewModel(Vehicle vehicle, DialogButtons dialogButtons = DialogButtons.OKCancel)
            : base(dialogButtons)
        {
            DisplayName = LocalizedResources.Strings.ConfigureVehicle;
            this.vehicle = vehicle;
            name = vehicle.Name;
            
            AttributesPageViewModel = new AttributesPageViewModel(vehicle, DialogButtons.None) {SaveOnDeactivate = true};
            LabelConfigViewModel = new LabelConfigViewModel(vehicle, DialogButtons.None) { SaveOnDeactivate = true };
            OutlinePageViewModel = new ObjectGraphics2DViewModel(vehicle.ObjectGraphics2D, false, true, DialogButtons.None) { SaveOnDeactivate = true };
            ThreeDObjectViewModel = new Configure3DObjectViewModel(vehicle.Visual3DObject) { SaveOnDeactivate = true };

            // The order of Items is the order the pages are held in, so the optional pages sit
            // between the 3D page and the offsets page.
            Items.Add(AttributesPageViewModel);
            Items.Add(LabelConfigViewModel);
            Items.Add(OutlinePageViewModel);
            Items.Add(ThreeDObjectViewModel);
            if (vehicle is RealTimeVehicle realTimeVehicle && realTimeVehicle.AllowEditingCalculation)
            {
                var rtVehicle = vehicle as RealTimeVehicle;
                CalculationPageViewModel = new CalculationPageViewModel(rtVehicle, DialogButtons.None) { SaveOnDeactivate = true };
                Items.Add(CalculationPageViewModel);

                // DisplayName is set here, so this page is labelled "Data" whatever the page's own
                // default is.
                EditDataMonitorViewModel = new EditDataMonitorViewModel(rtVehicle.AdditionalDataMonitor, DialogButtons.None){ SaveOnDeactivate = true, DisplayName = "Data"};
                Items.Add(EditDataMonitorViewModel);
            }

            ConfigureOffsetsPageViewModel = new ConfigureOffsetsPageViewModel(vehicle, DialogButtons.None) {SaveOnDeactivate = true};
            Items.Add(ConfigureOffsetsPageViewModel);
        }

        /// <summary>
        /// Only supervisors get an enabled view; everyone else sees the pages but cannot edit them.
        /// </summary>
        public bool IsEnabled => Security.IsSupervisor;

        public Vehicle Vehicle => vehicle;

        public string Name
        {
            get => name;
            set
            {
                if (value != name)
                {
                    name = value;
                    NotifyOfPropertyChange(nameof(Name));
                }
            }
        }

        public AttributesPageViewModel AttributesPageViewModel { get; protected set; }
        public LabelConfigViewModel LabelConfigViewModel { get; protected set; }
        public ObjectGraphics2DViewModel OutlinePageViewModel { get; protected set; }
        public Configure3DObjectViewModel ThreeDObjectViewModel { get; protected set; }
        public CalculationPageViewModel CalculationPageViewModel { get; protected set; }
        public bool HasCalculationPage => CalculationPageViewModel != null;
        public ConfigureOffsetsPageViewModel ConfigureOffsetsPageViewModel { get; protected set; }
        public EditDataMonitorViewModel EditDataMonitorViewModel { get; protected set; }
        public bool HasEditDataMonitorPage => EditDataMonitorViewModel != null;

        public override bool IsValid()
        {
            // Only the outline page is checked, so invalid input on any other page does not block
            // validation here.
            return OutlinePageViewModel.IsValid();
        }

        public override bool HasChanges()
        {
            // Only the page being shown counts, because other pages have already saved themselves
            // when they were deactivated.
            if (ActiveItem != null && ActiveItem.HasChanges())
            {
                return true;
            }

            return false;
        }

        public override void SaveChanges()
        {
            var saveRequired = false;
            // saveRequired records whether the active page actually wrote anything, so the vehicle
            // is not flagged for a save that changed nothing.
            if (ActiveItem != null && ActiveItem.HasChanges())
            {
                ActiveItem.SaveChanges();
                saveRequired = true;
            }

            // The local name is set back to the vehicle's name through the setter, so bound views
            // are notified.
            if (name != vehicle.Name)
            {
                Name = vehicle.Name;
            }

            if (saveRequired)
            {
                // Flag and notify only after the page has written to the vehicle, so listeners
                // read the new configuration.
                vehicle.IsUpdated = true;
                vehicle.NotifyConfigChanged();
            }
        }

        public override void RevertChanges()
        {
            // Only the active page is reverted; pages saved on deactivation keep their saved
            // state.
            ActiveItem?.RevertChanges();
        }
    }
}
