/*
 * Shows the live status of one vehicle in two forms. VehicleStatusExplorerItem is an explorer tree
 * node. It holds at most one child item, built from the calculation view model of the vehicle's
 * CrpPositionDataSource. VehicleStatusViewModel is a periodic tool that fills a single table row
 * from the vehicle's rigid-body state. Both classes follow the same rule: a RealTimeVehicle
 * provides a data source, and setting that source derives SelectedCalculationVM from its
 * ViewConfigurationContext factory. Both re-run this rule whenever the vehicle raises
 * ConfigChanged.
 */
using ElleVo.Calculations.Models;
using ElleVo.Calculations.ViewModels;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Extensions;
using ElleVo.Modules.Explorer.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.Vehicles.Models;
using ElleVo.Framework;
using System;
using System.Linq;
using System.Windows;

namespace ElleVo.Vehicles.ViewModels
{
    /// <summary>
    /// Explorer node labelled "Status". Its children are rebuilt whenever the vehicle's data source
    /// changes.
    /// </summary>
    internal class VehicleStatusExplorerItem : ExplorerItem
    {
        private Vehicle vehicle;
        /// <summary>
        /// Only ever holds a RealTimeVehicle's CrpPositionDataSource. It is null for any other
        /// vehicle.
        /// </summary>
        private BodyStateDataSource calculationDataSource;

        private object selectedCalculationVM;
        
        /// <summary>
        /// The base receives a lambda that captures the vehicle and builds a VehicleStatusViewModel
        /// for it.
        /// </summary>
        public VehicleStatusExplorerItem(Vehicle vehicle) : base("Status", () => new VehicleStatusViewModel(vehicle))
        {
            Vehicle = vehicle;
        }

        public Vehicle Vehicle
        {
            get => vehicle;
            // Detaching from the old vehicle runs fully (clear the source, dispose the children,
            // unsubscribe) before the new one is attached. The vehicle therefore never holds two
            // handlers from this item.
            private set
            {
                if (vehicle != value)
                {
                    if (vehicle != null)
                    {
                        // Setting null here also sets SelectedCalculationVM to null through the
                        // CalculationDataSource setter.
                        CalculationDataSource = null;

                        RemoveChildrenItems();
                        vehicle.ConfigChanged -= OnVehicleConfigChanged;
                    }

                    vehicle = value;

                    if (vehicle != null)
                    {
                        if (vehicle is RealTimeVehicle realTimeVehicle)
                        {
                            // The source must be set before AddChildrenItems, because that method
                            // chooses its child from the SelectedCalculationVM this assignment
                            // produces.
                            CalculationDataSource = (vehicle as RealTimeVehicle).CrpPositionDataSource;
                        }
                        AddChildrenItems();
                        vehicle.ConfigChanged += OnVehicleConfigChanged;
                    }
                }
            }
        }

        private BodyStateDataSource CalculationDataSource
        {
            get => calculationDataSource;
            // Only a real change of source creates a new view model. With no source, or a source
            // without a factory, SelectedCalculationVM becomes null.
            set
            {
                if (calculationDataSource != value)
                {
                    calculationDataSource = value;

                    if (calculationDataSource != null)
                    {
                        if (calculationDataSource.ViewConfigurationContext != null)
                        {
                            // The factory is called on every change, so each new source gets a
                            // fresh view model instead of reusing the old one.
                            SelectedCalculationVM = calculationDataSource.ViewConfigurationContext();
                        }
                        else
                        {
                            SelectedCalculationVM = null;
                        }
                    }
                    else
                    {
                        SelectedCalculationVM = null;
                    }
                }
            }
        }

        public object SelectedCalculationVM
        {
            get => selectedCalculationVM;
            set
            {
                // Compares references, so notification only fires when a different object is
                // assigned.
                if (value != selectedCalculationVM)
                {
                    selectedCalculationVM = value;
                    NotifyOfPropertyChange(nameof(SelectedCalculationVM));
                }
            }
        }

        /// <summary>
        /// Adds one child at most: for a RealTimeVehicle whose view model is one of the two
        /// recognized calculation types. Any other combination leaves Children empty.
        /// </summary>
        private void AddChildrenItems()
        {
            if (vehicle is RealTimeVehicle)
            {
                if (SelectedCalculationVM is StatusInterpolatedRigidBodyCalcViewModel)
                {
                    StatusInterpolatedRigidBodyCalcViewModel viewModel = SelectedCalculationVM as StatusInterpolatedRigidBodyCalcViewModel;

                    Children.Add(new StatusInterpolatedRigidBodyCalcExplorerItem(viewModel.Calculation));
                }
                else if (SelectedCalculationVM is StatusHorizontalKalmanFilterAdapterViewModel)
                {
                    StatusHorizontalKalmanFilterAdapterViewModel viewModel = SelectedCalculationVM as StatusHorizontalKalmanFilterAdapterViewModel;

                    Children.Add(new StatusHorizontalKalmanFilterAdapterExplorerItem(viewModel.Calculation));
                }
            }
        }

        /// <summary>
        /// Each child is disposed before the collection is cleared, so removed nodes release their
        /// resources.
        /// </summary>
        private void RemoveChildrenItems()
        {
            foreach (TreeViewItemBase child in Children)
            {
                child.Dispose();
            }
            Children.Clear();
        }

        /// <summary>
        /// Decides based on the sender, not the stored vehicle. A sender that is not a
        /// RealTimeVehicle clears both the source and the children.
        /// </summary>
        private void OnVehicleConfigChanged(object sender, EventArgs e)
        {
            if (sender is RealTimeVehicle realTimeVehicle)
            {
                // Children are rebuilt only when the source object actually changed, so a config
                // change that keeps the same source leaves the tree as it is.
                if (CalculationDataSource != realTimeVehicle.CrpPositionDataSource)
                {
                    CalculationDataSource = realTimeVehicle.CrpPositionDataSource;
                    RemoveChildrenItems();
                    AddChildrenItems();
                }
            }
            else
            {
                CalculationDataSource = null;
                RemoveChildrenItems();
            }
        }
    }

    /// <summary>
    /// Pane tool showing one row for a single vehicle. The row is refreshed by the UpdateData
    /// override.
    /// </summary>
    public class VehicleStatusViewModel : BackgroundPeriodicTool
    {
        private Vehicle vehicle;
        private BodyStateDataSource calculationDataSource;

        private object selectedCalculationVM;

        public VehicleStatusViewModel(Vehicle vehicle)
        {
            // The setter runs before Items exists, which is fine because it only touches the data
            // source and the event subscription.
            Vehicle = vehicle;

            Items = new System.Collections.ObjectModel.ObservableCollection<VehicleTableItem>();

            // The single row starts with only Name set; UpdateData fills in the rest.
            VehicleTableItem vti = new(){ Name = vehicle.Name };
            Items.Add(vti);

            // Items already holds its one row, so any UpdateData call finds a row to fill.
            Start(1000, 1000);
        }

        public Vehicle Vehicle
        {
            get => vehicle;
            private set
            {
                if (vehicle != value)
                {
                    if (vehicle != null)
                    {
                        CalculationDataSource = null;

                        vehicle.ConfigChanged -= OnVehicleConfigChanged;
                    }

                    vehicle = value;

                    if (vehicle != null)
                    {
                        if (vehicle is RealTimeVehicle realTimeVehicle)
                        {
                            CalculationDataSource = (vehicle as RealTimeVehicle).CrpPositionDataSource;
                        }
                        vehicle.ConfigChanged += OnVehicleConfigChanged;
                    }
                }
            }
        }

        private BodyStateDataSource CalculationDataSource
        {
            get => calculationDataSource;
            set
            {
                if (calculationDataSource != value)
                {
                    calculationDataSource = value;

                    if (calculationDataSource != null)
                    {
                        if (calculationDataSource.ViewConfigurationContext != null)
                        {
                            SelectedCalculationVM = calculationDataSource.ViewConfigurationContext();
                        }
                        else
                        {
                            SelectedCalculationVM = null;
                        }
                    }
                    else
                    {
                        SelectedCalculationVM = null;
                    }
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<VehicleTableItem> Items { get; set; }

        public object SelectedCalculationVM
        {
            get => selectedCalculationVM;
            set
            {
                if (value != selectedCalculationVM)
                {
                    selectedCalculationVM = value;
                    NotifyOfPropertyChange(nameof(SelectedCalculationVM));
                }
            }
        }

        /// <summary>
        /// Unlike the explorer item, this checks the stored vehicle rather than the sender, and it
        /// has no children to rebuild.
        /// </summary>
        private void OnVehicleConfigChanged(object sender, EventArgs e)
        {
            if (vehicle is RealTimeVehicle realTimeVehicle)
            {
                if (realTimeVehicle.CrpPositionDataSource != CalculationDataSource)
                {
                    CalculationDataSource = realTimeVehicle.CrpPositionDataSource;
                }
            }
            else
            {
                CalculationDataSource = null;
            }
        }

        /// <summary>
        /// Writes into the first row only. Nothing happens when there is no vehicle, no state or no
        /// row.
        /// </summary>
        protected override void UpdateData()
        {
            if (vehicle != null)
            {
                IBodyState state = vehicle.RigidBodyState;
                if (state != null)
                {
                    VehicleTableItem item = Items.FirstOrDefault();

                    if (item != null)
                    {
                        item.Age = state.Age.ToAgeString(1, true);
                        item.Latitude = state.Geographic2D.Lat;
                        item.Longitude = state.Geographic2D.Lon;
                        // Northing and easting are derived from the geographic position through
                        // ToProjected2D, not read from a projected value.
                        Common.Coordinates.Projected2D proj2D = state.Geographic2D.ToProjected2D();
                        item.Northing = proj2D.Northing;
                        item.Easting = proj2D.Easting;

                        // Depth is derived from the same elevation through Inverse, so the two
                        // columns always come from one reading.
                        item.Depth = state.Elevation.Inverse();
                        item.Elevation = state.Elevation;

                        item.SOG = state.SOG;
                        item.COG = state.COG;
                        item.Heading = state.Heading;
                        item.Pitch = state.Pitch;
                        item.Roll = state.Roll;
                    }
                }
            }
        }

        /// <summary>
        /// Requests the left pane.
        /// </summary>
        public override Framework.Services.PaneLocation PreferredLocation => Framework.Services.PaneLocation.Left;
    }
}
