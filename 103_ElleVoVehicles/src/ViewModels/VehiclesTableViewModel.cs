/*
 * Lists every vehicle from IVehicleService in one table, one row per vehicle. A periodic
 * UpdateData first matches the number of rows to the vehicle list, then replaces any row whose Id
 * does not match, then copies the state values. All collection changes are marshalled to the UI
 * dispatcher. Boolean Show flags control which columns are visible and are saved and restored as
 * XML. A supervisor-only command opens a configuration dialog for the vehicle behind the selected
 * row, found by the row's position.
 */
using Caliburn.Micro;
using ElleVo.Calculations.Models;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Observations;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;

namespace ElleVo.Vehicles.ViewModels
{
	/// <summary>
	/// Exported through MEF. The importing constructor below receives the vehicle service.
	/// </summary>
	[Export]
    public class VehiclesTableViewModel : BackgroundPeriodicTool
    {
        #region Fields

        /// <summary>
        /// The source of the vehicle list; it is read fresh on every update and by
        /// ConfigureVehicle.
        /// </summary>
        private IVehicleService vehicleService;
        private VehicleTableItem selectedItem;

        private bool showName;
        private bool showAge;
        private bool showLatitude;
        private bool showLongitude;
        private bool showNorthing;
        private bool showEasting;
        private bool showElevation;
        private bool showDepth;
        /// <summary>
        /// No default is set in the constructor, so the COG column starts hidden.
        /// </summary>
        private bool showCOG;
        private bool showSOG;
        private bool showHeading;
        private bool showPitch;
        private bool showRoll;

        private RelayCommand configureVehicleCommand;
        #endregion Fields

        #region Constructor

        [ImportingConstructor]
        public VehiclesTableViewModel(IVehicleService vehicleService)
        {
            DisplayName = "Vehicles";

            this.vehicleService = vehicleService;
            Items = new BindableCollection<VehicleTableItem>();

            // Name, age, depth, heading, SOG, pitch and roll start visible. Elevation starts
            // hidden.
            showName = showAge = true;
            // Latitude and longitude are shown only when the default coordinate entry format is
            // Geographic. Northing and easting are shown only when it is Grid. Any other format
            // shows neither pair.
            showLatitude = showLongitude = (CoordinatePreferences.DefaultCoordinateEntryFormat == CoordinateEntryFormat.Geographic);
            showNorthing = showEasting = (CoordinatePreferences.DefaultCoordinateEntryFormat == CoordinateEntryFormat.Grid);
            showDepth = true;
            showElevation = false;
            showHeading = showSOG = showPitch = showRoll = true;

            // Started last, after Items and all column flags are set.
            Start(1000, 1000);
        }

        #endregion Constructor

        #region Public Properties

        public IObservableCollection<VehicleTableItem> Items { get; protected set; }

        public VehicleTableItem SelectedItem
        {
            get { return selectedItem; }

            set
            {
                // No equality check, so every assignment raises the notification.
                selectedItem = value;
                NotifyOfPropertyChange(nameof(SelectedItem));
            }
        }

        public bool ShowName
        {
            get { return showName; }

            set
            {
                if (value != showName)
                {
                    showName = value;
                    NotifyOfPropertyChange(nameof(ShowName));
                }
            }
        }
        public bool ShowAge
        {
            get { return showAge; }

            set
            {
                if (value != showAge)
                {
                    showAge = value;
                    NotifyOfPropertyChange(nameof(ShowAge));
                }
            }
        }

        public bool ShowLatitude
        {
            get { return showLatitude; }

            set
            {
                if (value != showLatitude)
                {
                    showLatitude = value;
                    NotifyOfPropertyChange(nameof(ShowLatitude));
                }
            }
        }

        public bool ShowLongitude
        {
            get { return showLongitude; }

            set
            {
                if (value != showLongitude)
                {
                    showLongitude = value;
                    NotifyOfPropertyChange(nameof(ShowLongitude));
                }
            }
        }
        public bool ShowNorthing
        {
            get { return showNorthing; }

            set
            {
                if (value != showNorthing)
                {
                    showNorthing = value;
                    NotifyOfPropertyChange(nameof(ShowNorthing));
                }
            }
        }

        public bool ShowEasting
        {
            get { return showEasting; }

            set
            {
                if (value != showEasting)
                {
                    showEasting = value;
                    NotifyOfPropertyChange(nameof(ShowEasting));
                }
            }
        }

        public bool ShowElevation
        {
            get { return showElevation; }

            set
            {
                if (value != showElevation)
                {
                    showElevation = value;
                    NotifyOfPropertyChange(nameof(ShowElevation));
                }
            }
        }

        public bool ShowDepth
        {
            get { return showDepth; }

            set
            {
                if (value != showDepth)
                {
                    showDepth = value;
                    NotifyOfPropertyChange(nameof(ShowDepth));
                }
            }
        }

        public bool ShowCOG
        {
            get { return showCOG; }

            set
            {
                if (value != showCOG)
                {
                    showCOG = value;
                    NotifyOfPropertyChange(nameof(ShowCOG));
                }
            }
        }

        public bool ShowSOG
        {
            get { return showSOG; }

            set
            {
                if (value != showSOG)
                {
                    showSOG = value;
                    NotifyOfPropertyChange(nameof(ShowSOG));
                }
            }
        }

        public bool ShowHeading
        {
            get { return showHeading; }

            set
            {
                if (value != showHeading)
                {
                    showHeading = value;
                    NotifyOfPropertyChange(nameof(ShowHeading));
                }
            }
        }

        public bool ShowPitch
        {
            get { return showPitch; }

            set
            {
                if (value != showPitch)
                {
                    showPitch = value;
                    NotifyOfPropertyChange(nameof(ShowPitch));
                }
            }
        }

        public bool ShowRoll
        {
            get { return showRoll; }

            set
            {
                if (value != showRoll)
                {
                    showRoll = value;
                    NotifyOfPropertyChange(nameof(ShowRoll));
                }
            }
        }

        #endregion Public Properties

        #region Update Data

        protected override void UpdateData()
        {
            // Read once per update, so the loops below work against one consistent list.
            IList<Vehicle> vehicles = vehicleService.Vehicles;

            // Only the row count is adjusted; a row left holding another vehicle after a removal is
            // replaced in the next loop.
            if (vehicles.Count != Items.Count)
            {
                // For example, 5 vehicles and 3 rows give diff 2, so two rows are added; 2
                // vehicles and 4 rows give diff -2, so the first two rows are removed.
                int diff = vehicles.Count - Items.Count;
                for (; diff > 0; --diff)
                {
                    // Dispatcher.Invoke is synchronous, so Items.Count already matches
                    // vehicles.Count when the next loop indexes Items[i].
                    Application.Current.Dispatcher.Invoke(() => Items.Add(new VehicleTableItem()));
                }

                for (; diff < 0; ++diff)
                {
                    // Removing from the front is fine because a row whose Id no longer matches is
                    // replaced below.
                    Application.Current.Dispatcher.Invoke(() => Items.RemoveAt(0));
                }
            }

            for (int i = 0; i < vehicles.Count; ++i)
            {
                VehicleTableItem item = Items[i];

                Vehicle vehicle = vehicles[i];
                // A mismatched row is replaced with a new item instead of being overwritten, so
                // values from a different vehicle are not carried into this one.
                if (!Equals(item.Id, vehicle.Id))
                {
                    // Copied into a local so the lambda captures a fixed index.
                    int index = i;
                    item = new VehicleTableItem();
                    Application.Current.Dispatcher.Invoke(() => Items[index] = item);
                }
                item.Id = vehicle.Id;
                item.Name = vehicle.Name;
                IBodyState state = vehicle.RigidBodyState;
                // With no state, a row keeps whatever values it last showed for the same vehicle,
                // only Id and Name are refreshed.
                if (state is not null)
                {
                    // Every value comes from the same state snapshot, and each property notifies
                    // only if its value changed.
                    item.Age = state.Age.ToAgeString(1, true);
                    item.Latitude = state.Geographic2D.Lat;
                    item.Longitude = state.Geographic2D.Lon;
                    Projected2D proj2D = state.Geographic2D.ToProjected2D();
                    item.Northing = proj2D.Northing;
                    item.Easting = proj2D.Easting;

                    // Depth is derived from elevation through Inverse, and both are filled in
                    // whichever of the two columns is shown.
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
        #endregion Update Data

        #region Commands

        public ICommand ConfigureVehicleCommand
        {
            get
            {
                if (configureVehicleCommand == null)
                {
                    // Created on first access and then reused. CanConfigureVehicle decides whether
                    // the command is enabled.
                    configureVehicleCommand = new RelayCommand(param => ConfigureVehicle(), param => CanConfigureVehicle());
                }
                return configureVehicleCommand;
            }
        }

        private void ConfigureVehicle()
        {
            IList<Vehicle> vehicles = vehicleService.Vehicles;
            try
            {
                // Maps the selection to a vehicle by its position in Items, which relies on the
                // rows being in the same order as the service's list.
                Vehicle vehicle = vehicles[Items.IndexOf(SelectedItem)];

                // The dialog is modal, owned by the main window, sized to its content and hidden
                // from the taskbar.
                if (DialogHelper.ShowDialog(new ConfigureVehicleViewModel(vehicle), new Dictionary<string, object>
                {
                    {"ShowInTaskbar", false },
                    {"Owner", Application.Current.MainWindow },
                    {"SizeToContent", SizeToContent.WidthAndHeight}
                }) == true)
                {
                    // Runs only when the dialog returns true. Cancel or a null result leaves the
                    // vehicle without this call.
                    vehicle.NotifyConfigChanged();
                }
            }
            catch { }
        }

        /// <summary>
        /// Requires supervisor rights and a selected row. Both are checked each time the command's
        /// CanExecute is queried.
        /// </summary>
        public bool CanConfigureVehicle()
        {
            return Security.IsSupervisor && SelectedItem is not null;
        }
        #endregion Commands

        #region Tool Overrides
        /// <summary>
        /// Requests the left pane.
        /// </summary>
        public override PaneLocation PreferredLocation => PaneLocation.Left;

        public override XElement SaveState(XName name)
        {
            // One child element per column flag, named after its property. LoadState reads them
            // back by name, so their order does not matter.
            return new XElement(name,
                new XElement("ShowName", ShowName),
                new XElement("ShowAge", ShowAge),
                new XElement("ShowLatitude", ShowLatitude),
                new XElement("ShowLongitude", ShowLongitude),
                new XElement("ShowEasting", ShowEasting),
                new XElement("ShowNorthing", ShowNorthing),
                new XElement("ShowElevation", ShowElevation),
                new XElement("ShowDepth", ShowDepth),
                new XElement("ShowSOG", ShowSOG),
                new XElement("ShowCOG", ShowCOG),
                new XElement("ShowHeading", ShowHeading),
                new XElement("ShowPitch", ShowPitch),
                new XElement("ShowRoll", ShowRoll));
        }

        public override void LoadState(XElement state)
        {
            if (state == null)
            {
                return;
            }

            // The explicit XElement to bool? conversion gives null for a missing element, so the
            // current value is kept. Element text that is not a valid boolean throws a
            // FormatException.
            ShowName = (bool?)state.Element("ShowName") ?? ShowName;
            ShowAge = (bool?)state.Element("ShowAge") ?? ShowAge;
            ShowLatitude = (bool?)state.Element("ShowLatitude") ?? ShowLatitude;
            ShowLongitude = (bool?)state.Element("ShowLongitude") ?? ShowLongitude;
            ShowEasting = (bool?)state.Element("ShowEasting") ?? ShowEasting;
            ShowNorthing = (bool?)state.Element("ShowNorthing") ?? ShowNorthing;
            ShowElevation = (bool?)state.Element("ShowElevation") ?? ShowElevation;
            ShowDepth = (bool?)state.Element("ShowDepth") ?? ShowDepth;
            ShowSOG = (bool?)state.Element("ShowSOG") ?? ShowSOG;
            ShowCOG = (bool?)state.Element("ShowCOG") ?? ShowCOG;
            ShowHeading = (bool?)state.Element("ShowHeading") ?? ShowHeading;
            ShowPitch = (bool?)state.Element("ShowPitch") ?? ShowPitch;
            ShowRoll = (bool?)state.Element("ShowRoll") ?? ShowRoll;
        }
        #endregion
    }
}
