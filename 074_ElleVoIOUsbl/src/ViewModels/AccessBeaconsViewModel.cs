/*
 * Shows a configuration page that lists the beacons carrying a USBL sensor, sorted by name, and
 * offers a command that opens a beacon collection dialog. Beacons builds a new list on every read.
 * After the dialog closes, a property-change notification makes the view read it again and pick up
 * any edits. The page holds no edits of its own.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ElleVo.Acoustics;
using ElleVo.Acoustics.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using Caliburn.Micro;

namespace ElleVo.IO.Usbl.ViewModels
{
    public class AccessBeaconsViewModel : ConfigurationPageViewModelBase
    {
        #region Construction
        public AccessBeaconsViewModel(string displayName) : base(DialogButtons.OKCancel)
        {
            DisplayName = displayName;

            // The service is resolved once at construction and is read again on each Beacons get.
            beaconService = IoC.Get<IBeaconService>();
        }
        #endregion

        #region Presentation Properties
        /// <summary>
        /// List of beacons that have a USBL sensor
        /// </summary>
        public ObservableCollection<BeaconViewModel> Beacons
        {
            get
            {
                // Each get builds a fresh collection, so bound views see changes only after a
                // Beacons notification. Any exception while enumerating the service is swallowed,
                // which yields a partial or empty list.
                ObservableCollection<BeaconViewModel> beacons = new ObservableCollection<BeaconViewModel>();

                // CreateNew a modifiable copy of the beacons for editing...
                //
                try
                {
                    foreach (var beacon in beaconService.Beacons.Where(i => i.HasUsblSensor).OrderBy(i => i.Name))
                    {
                        beacons.Add(BeaconViewModelFactory.Create(beacon));
                    }
                }
                catch { }

                return beacons;
            }
        }

        public ICommand AccessBeaconsCommand
        {
            get
            {
                if (accessBeaconsCommand == null)
                {
                    // The command is created lazily on first read and reused, and it is enabled
                    // only while the user is a supervisor.
                    accessBeaconsCommand = new RelayCommand(param => AccessBeacons(), param => CanAccessBeacons);
                }
                return accessBeaconsCommand;
            }
        }
        #endregion

        #region Command Implementations

        /// <summary>
        /// Can access any beacon if the user is a supervisor
        /// </summary>
        protected bool CanAccessBeacons
        {
            get { return Security.IsSupervisor; }
        }

        protected void AccessBeacons()
        {
            var target = new BeaconCollectionViewModel(IoC.Get<IBeaconService>(), new BeaconSelectorHPR(), DialogButtons.OKCancel);
            DialogHelper.ShowDialog(target);

            // Notify view (collection updated!)
            //
            NotifyOfPropertyChange("Beacons");
        }
        #endregion

        #region ConfigurationPageViewModelBase

        public override bool IsValid()
        {
            // This page edits nothing itself, so validation always passes and saving or reverting
            // has nothing to do.
            return true;
        }

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
        }
        #endregion

        #region Private Members
        private IBeaconService beaconService;
        private RelayCommand accessBeaconsCommand;
        #endregion
    }
}
