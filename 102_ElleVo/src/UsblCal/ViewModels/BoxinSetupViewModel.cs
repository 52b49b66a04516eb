/*
 * Wizard page for setting up a boxin. It lists every beacon of the calibration, preselects the one
 * matching cal.SelectedBeacon, and offers a command that fills the selected beacon's starting
 * position from the calibration's estimate. On Save the chosen beacon becomes the calibration's
 * selected beacon, and only its pending edits are saved; edits made to other beacons in the list
 * are not.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.ViewModels
{
    public class BoxinSetupViewModel : WizardScreen
    {
        public BoxinSetupViewModel(UsblCalibration cal)
        {
            DisplayName = "Boxin Setup";
            this.cal = cal;

            Beacons = new AddRangeObservableCollection<BeaconInfoViewModel>();
            foreach (var b in cal.BeaconReferences)
            {
                Beacons.Add(new BeaconInfoViewModel(b, cal));
            }

            SelectedCalibrationBeacon = Beacons.FirstOrDefault(s => s.Model == cal.SelectedBeacon);
        }

        public ObservableCollection<BeaconInfoViewModel> Beacons { get; set; }

        public BeaconInfoViewModel SelectedCalibrationBeacon
        {
            get => selectedCalibrationBeacon;
            set
            {
                selectedCalibrationBeacon = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// The command is created on first read and reused after that; it stays disabled while no
        /// beacon is selected.
        /// </summary>
        public ICommand EstimateStartingValuesCommand
        {
            get
            {
                if (estimateStartingValuesCommand == null)
                {
                    estimateStartingValuesCommand = new RelayCommand(param => EstimateStartingValues(),
                        param => CanEstimateStartingValues());
                }

                return estimateStartingValuesCommand;
            }
        }

        private void EstimateStartingValues()
        {
            // The estimate goes into the beacon's working config only; it reaches the model when
            // Save calls SaveChanges.
            SelectedCalibrationBeacon.Estimate();
        }

        public bool CanEstimateStartingValues()
        {
            return SelectedCalibrationBeacon != null;
        }
        #region Implementation of IWizardScreen

        /// <summary>
        /// Always true, because Save does nothing when no beacon is selected.
        /// </summary>
        public override bool IsValid => true;

        public override void Save()
        {
            if (SelectedCalibrationBeacon != null)
            {
                // The id is stored in the config as well, so the choice survives a reload.
                cal.Config.SelectedBeaconId = SelectedCalibrationBeacon.Model.Config.Id;
                cal.SelectedBeacon = SelectedCalibrationBeacon.Model;
            }
            SelectedCalibrationBeacon?.SaveChanges();
        }

        #endregion
        private readonly UsblCalibration cal;
        private BeaconInfoViewModel selectedCalibrationBeacon;
        private RelayCommand estimateStartingValuesCommand;
    }
}
