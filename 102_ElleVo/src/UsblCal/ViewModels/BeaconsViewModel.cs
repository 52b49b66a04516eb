/*
 * Manages the calibration's list of beacons as a dialog. RevertChanges wraps every BeaconReference
 * in a BeaconInfoViewModel and picks the one matching cal.SelectedBeacon, and the add and remove
 * buttons edit only that local list. SaveChangesAsync applies everything at once: each beacon's
 * pending edits, then additions and removals to cal.BeaconReferences, the beacon configs in
 * cal.Config, and the selected beacon. The listChanged flag records additions and removals, which
 * HasChanges cannot see from the children.
 */
using System.Collections.ObjectModel;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.UsblCal.Models;
using System.Linq;
using ElleVo.Common.ViewModel;
using System.Threading.Tasks;
namespace ElleVo.UsblCal.ViewModels
{
    public class BeaconsViewModel : AsyncSaveableScreen, IAddRemove
    {
        public BeaconsViewModel(UsblCalibration cal, DialogButtons buttons = DialogButtons.None) : base(buttons)
        {
            DisplayName = "Beacon Info";
            this.cal = cal;
            Beacons = new ObservableCollection<BeaconInfoViewModel>();
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);
            RevertChanges();
        }

        public ObservableCollection<BeaconInfoViewModel> Beacons { get; set; }

        public BeaconInfoViewModel ListSelectedBeacon
        {
            get => listSelectedBeacon;
            set
            {
                listSelectedBeacon = value;
                NotifyOfPropertyChange();
            }
        }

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
        /// The screen stays invalid until some beacon is chosen for calibration; after that the
        /// base class decides.
        /// </summary>
        public override bool IsValid()
        {
            if (SelectedCalibrationBeacon == null)
            {
                return false;
            }

            return base.IsValid();
        }

        private readonly UsblCalibration cal;
        private BeaconInfoViewModel listSelectedBeacon;
        private BeaconInfoViewModel selectedCalibrationBeacon;
        private bool listChanged;

        #region Implementation of IAddRemove

        /// <summary>
        /// Refuses to remove the beacon chosen for calibration, so SelectedCalibrationBeacon always
        /// points into the list.
        /// </summary>
        public bool CanRemove()
        {
            return ListSelectedBeacon != null && ListSelectedBeacon != SelectedCalibrationBeacon;
        }

        public void Remove()
        {
            Beacons.Remove(ListSelectedBeacon);
            listChanged = true;
        }

        public bool CanAdd()
        {
            return true;
        }

        public void Add()
        {
            // The new reference lives only in Beacons until SaveChangesAsync adds its model to
            // cal.BeaconReferences.
            var beacon = new BeaconReference(new BeaconReferenceConfig() { Name = "<New Beacon>" });
            Beacons.Add(new BeaconInfoViewModel(beacon, cal));
            listChanged = true;
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

        #endregion

        #region Implementation of IScreen

        public override bool HasChanges()
        {
            if (listChanged)
            {
                return true;
            }

            foreach (var b in Beacons)
            {
                if (b.HasChanges())
                {
                    return true;
                }
            }
            if (SelectedCalibrationBeacon != null && SelectedCalibrationBeacon.Model != cal.SelectedBeacon)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Left empty; the saving is done in SaveChangesAsync.
        /// </summary>
        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
            listChanged = false;
            // Rebuilding from cal.BeaconReferences discards every child view model with its
            // pending edits, along with any unsaved additions and removals.
            Beacons.Clear();
            foreach (var b in cal.BeaconReferences)
            {
                Beacons.Add(new BeaconInfoViewModel(b, cal));
            }

            // Null when no listed beacon is cal.SelectedBeacon, which leaves IsValid false.
            SelectedCalibrationBeacon = Beacons.FirstOrDefault(s => s.Model == cal.SelectedBeacon);
            ListSelectedBeacon = SelectedCalibrationBeacon;
        }

        #endregion

        public override async Task SaveChangesAsync()
        {
            listChanged = false;
           foreach (var b in Beacons)
            {
                if (b.HasChanges())
                {
                    b.SaveChanges();
                }
            }

            // Except uses BeaconReference's default equality and reads cal.BeaconReferences
            // lazily. ToArray takes the results before the loop changes that collection, since
            // changing a collection while it is enumerated can fail.
            var toAdd = Beacons.Select(s => s.Model).Except(cal.BeaconReferences).ToArray();
            foreach (var r in toAdd)
            {
                cal.BeaconReferences.Add(r);
            }

            var toRemove = cal.BeaconReferences.Except(Beacons.Select(s => s.Model)).ToArray();
            foreach (var r in toRemove)
            {
                cal.BeaconReferences.Remove(r);
            }

            // Runs after the list is synced, so cal.Config receives the configs in the same order
            // as cal.BeaconReferences.
            cal.Config.UpdateBeacons(cal.BeaconReferences.Select(s => s.Config).ToList());

            if (SelectedCalibrationBeacon != null && SelectedCalibrationBeacon.Model != cal.SelectedBeacon)
            {
                cal.Config.SelectedBeaconId = SelectedCalibrationBeacon.Model.Config.Id;
                cal.SelectedBeacon = SelectedCalibrationBeacon.Model;
            }

        }
    }
}
