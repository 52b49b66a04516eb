/*
 * Builds the explorer node for one vehicle, labelled with its name, whose own page is a
 * ConfigureVehicleViewModel. Its children are fixed pages: status, attributes, 2D outline and 3D
 * object, plus an offsets folder. Real-time vehicles that allow calculation editing also get
 * calculation and attached-data pages. The Vehicle setter creates these children and subscribes to
 * ConfigChanged. The handler keeps the node's DisplayName in step with the vehicle's name.
 */
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Maps.ViewModels;
using ElleVo.Modules.Explorer.Models;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.NavViewCore.Visualizations.ViewModels;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.Vehicles.Models;
using System;

namespace ElleVo.Vehicles.ViewModels
{
    public class ConfigureVehicleExplorerItem : ExplorerItem
    {
        private Vehicle vehicle;
        /// <summary>
        /// The base call reads vehicle.Name, so a null vehicle fails here; the label starts as the
        /// current name and is updated later by OnVehicleConfigChanged.
        /// </summary>
        public ConfigureVehicleExplorerItem(Vehicle vehicle) : base(vehicle.Name, () => new ConfigureVehicleViewModel(vehicle, Framework.DialogButtons.OKCancel))
        {
            Vehicle = vehicle;
            SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.Car);
        }

        public Vehicle Vehicle
        {
            get => vehicle;
            private set
            {
                // A repeated assignment of the same vehicle is ignored, so the child pages are not
                // rebuilt and ConfigChanged is not subscribed twice.
                if (vehicle != value)
                {
                    if (vehicle != null)
                    {
                        // Children are disposed before the old vehicle is released, so the offsets
                        // folder and status item drop their own subscriptions.
                        RemoveChildrenItems();
                        vehicle.ConfigChanged -= OnVehicleConfigChanged;
                    }
                    vehicle = value;
                    if (vehicle != null)
                    {
                        AddChildrenItems();
                        vehicle.ConfigChanged += OnVehicleConfigChanged;
                    }
                }
            }
        }

        private void AddChildrenItems()
        {

            Children.Add(new VehicleStatusExplorerItem(vehicle));
            Children.Add(new ExplorerItem(LocalizedResources.Strings.Attributes, () => new AttributesPageViewModel(vehicle, Framework.DialogButtons.OKCancel)));
            Children.Add(new ExplorerItem(LocalizedResources.Strings.OutlinePageTitle, () => new ObjectGraphics2DViewModel(vehicle.ObjectGraphics2D, false)));
            Children.Add(new ExplorerItem(LocalizedResources.Strings.ThreeDConfigPageTitle, () => new Configure3DObjectViewModel(vehicle.Visual3DObject)));

            // The pattern variable rtVehicle is captured by the two page factories below, so those
            // pages receive the typed RealTimeVehicle. Vehicles of other types, and real-time
            // vehicles with AllowEditingCalculation false, get neither page.
            if (vehicle is RealTimeVehicle rtVehicle && rtVehicle.AllowEditingCalculation)
            {
                Children.Add(new ExplorerItem(LocalizedResources.Strings.CalculationPageTitle, () => new CalculationPageViewModel(rtVehicle, DialogButtons.OKCancel)));
                Children.Add(new ExplorerItem(LocalizedResources.Strings.AttachedDataItems, () => new EditDataMonitorViewModel(rtVehicle.AdditionalDataMonitor)));
                
            }

            // Offsets folder
            Children.Add(new ConfigureOffsetsPageExplorerItem(vehicle));
        }

        /// <summary>
        /// Disposing each child lets nested nodes, such as the offsets folder, detach from the
        /// vehicle's events before the list is emptied.
        /// </summary>
        private void RemoveChildrenItems()
        {
            // Clear up any used resources
            foreach (var item in Children)
                item.Dispose();
            Children.Clear();
        }

        private void OnVehicleConfigChanged(object sender, EventArgs e)
        {
            // Only a change of name alters the node. Any other configuration change leaves
            // DisplayName as it is, and senders that are not a Vehicle are ignored.
            if (sender is Vehicle && DisplayName != (sender as Vehicle).Name)
            {
                // This fires the PropertyChanged event which notifies the GUI
                DisplayName = (sender as Vehicle).Name;
            }
        }
    }
}
