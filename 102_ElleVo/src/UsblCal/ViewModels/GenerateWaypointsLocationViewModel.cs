/*
 * Lets the user pick one of the calibration's beacon references and generate waypoints at that
 * beacon's starting position. The constructor wraps each configured beacon reference for display
 * and preselects the first. SelectedLocation is read from the current selection, so it changes
 * whenever the selection does. The command runs a Yes/No confirmation, passes the location and the
 * waypoint service to the calibration control, reports how many waypoints were added and closes
 * the screen.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.UsblCal.Models;
using ElleVo.Waypoints;
using System.Linq;
using System.Windows.Input;

namespace ElleVo.UsblCal.ViewModels
{
    internal class GenerateWaypointsLocationViewModel : Caliburn.Micro.Screen
    {
        private readonly UsblCalibrationControl control;
        private readonly IWaypointService waypointService;
        private BeaconReference selectedBeaconReference;
        private RelayCommand generateWaypointsCommand;

        public GenerateWaypointsLocationViewModel(UsblCalibrationControl control, IWaypointService waypointService) : base()
        {
            DisplayName = "Generate Waypoints";

            this.control = control;
            this.waypointService = waypointService;

            // One display wrapper is built per beacon reference in the calibration config, in
            // config order; the list is fixed after construction.
            BeaconReferences = new Caliburn.Micro.BindableCollection<BeaconReference>(control.UsblCalibration.Config.BeaconReferences.Select(s => new BeaconReference(s)));

            // With no beacon references this is null, so SelectedLocation is null and the command
            // stays disabled.
            SelectedBeaconReference = BeaconReferences.FirstOrDefault();
        }

        public Caliburn.Micro.BindableCollection<BeaconReference> BeaconReferences { get; }

        public BeaconReference SelectedBeaconReference
        {
            get { return selectedBeaconReference; }
            set
            {
                selectedBeaconReference = value;
                NotifyOfPropertyChange(nameof(SelectedBeaconReference));
                // SelectedLocation is derived from the selection and raises no notification of its
                // own, so its change is announced here.
                NotifyOfPropertyChange(nameof(SelectedLocation));
            }
        }

        public Geographic2D SelectedLocation
        {
            // Null when nothing is selected.
            get { return selectedBeaconReference?.Config.StartingBeaconGeo2D; }
        }

        public ICommand GenerateWaypointsCommand
        {
            get
            {
                if (generateWaypointsCommand == null)
                {
                    // Built once on first read; the same command is returned afterwards so
                    // bindings keep one instance.
                    generateWaypointsCommand = new RelayCommand(param => GenerateWaypoints(), param => CanGenerateWaypoints());
                }

                return generateWaypointsCommand;
            }
        }

        /// <summary>
        /// The confirmation defaults to No. Only a Yes calls the control, reports the count it
        /// returns and closes the screen with a true result.
        /// </summary>
        private void GenerateWaypoints()
        {
            var message = "Are you sure you wish to create waypoints for this USBL Calibration Control?";

            var result = MessageBox.Show(
                message,
                "Confirm Generate Waypoints",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question,
                MessageBoxButton.No);

            if (result == MessageBoxResult.Yes)
            {
                var added = control.GenerateWaypoints(SelectedLocation, waypointService);

                MessageBox.Show(
                    $"{added} waypoints have been added to the project.",
                    "Waypoints Added",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information,
                    MessageBoxButton.OK);

                TryClose(true);
            }
        }

        public bool CanGenerateWaypoints()
        {
            // Both checks are needed: a selection can exist while its starting position is null or
            // not valid.
            return SelectedLocation != null && SelectedLocation.IsValid;
        }
    }
}
