/*
 * Drives the USBL dialog for an INS device. It lists the beacons that have a protocol set, lets
 * the user pick one beacon to watch and sends that choice to the device through its InsState.
 * Activation rebuilds the list, queries the device when the control port is open, subscribes to
 * configuration changes and refreshes the selection, and deactivation removes the subscription.
 * Each UsblBeaconViewModel mirrors one beacon's settings from the shared InsState.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.Models;
using MessageBox = ElleVo.Framework.MessageBox;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    public class ConfigureUsblViewModel : SaveableScreen
    {
        /// <summary>
        /// Its State is both the source for what is shown and the target of every save, and it is
        /// shared with each beacon view model.
        /// </summary>
        private readonly IxBlueIns insDevice;
        private UsblBeaconViewModel selectedWatchBeacon;
        
        private bool isBusy;
        private AsyncDelegateCommand getStateCommand;

        public ConfigureUsblViewModel(IxBlueIns insDevice) : base(DialogButtons.ApplyCancelOk)
        {
            DisplayName = "Configure USBL";
            this.insDevice = insDevice;

            var state = insDevice.State;

            AvailableBeacons = new ObservableCollection<UsblBeaconViewModel>();
        }

        /// <summary>
        /// Runs as async void, so everything after the first await continues once the base
        /// activation has already returned.
        /// </summary>
        protected override async void OnActivate()
        {
            base.OnActivate();

            // The list is rebuilt on the application dispatcher because the ObservableCollection
            // is bound to the view. Beacons whose protocol is NONE are left out, and each new
            // entry starts unwatched.
            Application.Current.Dispatcher.Invoke(() =>
            {
                AvailableBeacons.Clear();
                foreach (UsblBeacon usblBeacon in Enum.GetValues(typeof(UsblBeacon)))
                {
                    if (insDevice.State.UsblProtocol(usblBeacon) == Protocol.NONE)
                        continue;

                    var usblBeaconViewModel = new UsblBeaconViewModel(usblBeacon, insDevice.State, false);
                    AvailableBeacons.Add(usblBeaconViewModel);
                }
            });

            // The device is queried only when it has a state object and an open control port;
            // otherwise the list keeps what InsState already holds.
            if (CanGetState())
            {
                await GetStateAsync();
            }

            // Paired with the unsubscribe in OnDeactivate, so repeated activations leave one
            // handler attached.
            insDevice.ConfigurationChanged += OnConfigurationChanged;

            // Runs after the list is rebuilt, so the watched beacon is matched against the new
            // entries.
            UpdateFromModel();
        }
        
        void OnConfigurationChanged(object sender, EventArgs e)
        {
        }

        void OnUsblBeaconVMPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        
        public IEnumerable<Tuple<Port, string>> AvailablePorts
        {
            get
            {
                yield return Tuple.Create(Port.None, "None");
                yield return Tuple.Create(Port.A, "Port A");
                yield return Tuple.Create(Port.B, "Port B");
                yield return Tuple.Create(Port.C, "Port C");
                yield return Tuple.Create(Port.D, "Port D");
                yield return Tuple.Create(Port.E, "Port E");
            }
        }

        public ObservableCollection<UsblBeaconViewModel> AvailableBeacons { get; set; }

        public UsblBeaconViewModel SelectedWatchBeacon
        {
            get => selectedWatchBeacon;
            set
            {
                selectedWatchBeacon = value;
                NotifyOfPropertyChange(nameof(SelectedWatchBeacon));
            }
        }

        /// <summary>
        /// Tri-state for the view: true when the control port is OK, null when it is open but not
        /// OK, false when it is closed.
        /// </summary>
        public bool? ControlPortOk
        {
            get
            {
                if (insDevice.IsControlPortOk())
                    return true;

                if (insDevice.IsControlPortOpen())
                    return null;

                return false;
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set 
            { 
                isBusy = value;
                NotifyOfPropertyChange(nameof(IsBusy));
            }
        }

        public IAsyncCommand GetStateCommand
        {
            // Created on first read and cached; CanGetState decides whether it can run.
            get => getStateCommand ?? (getStateCommand = new AsyncDelegateCommand(GetStateAsync, CanGetState));
        }

        /// <summary>
        /// Queries the watch state, then reverts each beacon in turn over a ToArray copy, so
        /// changes to the collection during the awaits cannot break the loop. Errors go to a
        /// message box. The finally block always clears IsBusy, refreshes the selection and asks
        /// WPF to re-check CanExecute.
        /// </summary>
        private async Task GetStateAsync()
        {
            try
            {
                IsBusy = true;
                await insDevice.State.GetUsblBeaconWatchAsync();
                
                // Auto revert beacon states
                foreach (var beaconVM in AvailableBeacons.ToArray())
                {
                    await beaconVM.RevertChangesAsync();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                IsBusy = false;
                UpdateFromModel();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private bool CanGetState()
        {
            return insDevice.State != null && insDevice.IsControlPortOpen();
        }

        /// <summary>
        /// Explains why the query may be disabled; a closed control port is the only reason named.
        /// </summary>
        public string GetStateToolTip
        {
            get
            {
                if (!insDevice.IsControlPortOpen())
                    return "Cannot query state - control port is not open";

                return "Get all filter states";
            }
        }
        
        public bool HasState
        {
            get
            {
                var state = insDevice.State;
                return state != null &&
                       state.UsblBeaconWatchSentence != null;
            }
        }
        
        /// <summary>
        /// Only the beacon watch sentence is checked, so the missing-state list has at most one
        /// entry.
        /// </summary>
        public string HasStateToolTip
        {
            get
            {
                if (HasState)
                    return "Usbl states are valid";
                
                var state = insDevice.State;

                var sb = new System.Text.StringBuilder();
                sb.AppendLine("The following states are missing:");
                if (state.UsblBeaconWatchSentence == null)
                    sb.AppendLine("Beacon Watch configuration");

                return sb.ToString();
            }
        }
        
        /// <summary>
        /// The selection becomes null if the watched beacon is not listed, for example because its
        /// protocol is NONE; every beacon is then reloaded from the state.
        /// </summary>
        public void UpdateFromModel()
        {
            var watchedBeacon = insDevice.State.WatchedUsblBeacon();
            SelectedWatchBeacon = AvailableBeacons.FirstOrDefault(s => s.UsblBeacon == watchedBeacon);
            
            foreach (var beaconVM in AvailableBeacons.ToArray())
            {
                beaconVM.UpdateFromModel();
            }
        }
        
        /// <summary>
        /// Only the watched-beacon choice counts, and a null selection means there is nothing to
        /// save.
        /// </summary>
        public override bool HasChanges()
        {
            return selectedWatchBeacon != null && 
                   selectedWatchBeacon.UsblBeacon != insDevice.State.WatchedUsblBeacon();
        }
        
        /// <summary>
        /// Runs as async void: it returns to the caller at the first await while the device
        /// commands continue.
        /// </summary>
        public override async void SaveChanges()
        {
            if (insDevice.IsControlPortOpen())
            {
                try
                {
                    // The current auto mode is remembered and turned off through Config while the
                    // filter and watch commands run, then restored before the final save.
                    var isInAutoMode = insDevice.AutoModeEnabled;
                    insDevice.Config.AutoModeEnabled = false;
                    
                    if (selectedWatchBeacon != null)
                    {                        
                        // The selected beacon's filter is on only when the device's position
                        // source is USBL.
                        if (insDevice.State.GetPositionSource() == PositionSource.USBL)
                        {
                            await insDevice.State.SetUsblFilterAsync(selectedWatchBeacon.UsblBeacon, Filter.On);
                        }
                        else
                        {
                            await insDevice.State.SetUsblFilterAsync(selectedWatchBeacon.UsblBeacon, Filter.Off);
                        }
                        
                        // Ensure the watched beacon is the only filter on...
                        var otherFilteredBeacons = Enum.GetValues(typeof(UsblBeacon)).Cast<UsblBeacon>()
                            .Where(bcn => bcn != selectedWatchBeacon.UsblBeacon);
                        
                        // One Off command is sent for each other enum value, listed or not; with N
                        // beacons in the enum that makes N-1 commands, sent one after another.
                        foreach (var usblBeacon in otherFilteredBeacons)
                        {
                            await insDevice.State.SetUsblFilterAsync(usblBeacon, Filter.Off);
                        }

                        await insDevice.State.SetUsblBeaconWatchAsync(selectedWatchBeacon.UsblBeacon);

                    }
                    insDevice.Config.AutoModeEnabled = isInAutoMode;

                    // Query the changes and refresh
                    // This call will throw if states cannot be queried
                    await insDevice.State.SaveChangesAsync();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
                finally
                {
                    // Runs whether or not the commands succeeded, so the selection reflects the
                    // device again.
                    UpdateFromModel();
                    CommandManager.InvalidateRequerySuggested();
                }
            }
            else
            {
                MessageBox.Show("Cannot save state - control port not open");
            }

            UpdateFromModel();
        }

        /// <summary>
        /// Reverting re-reads the watch and every beacon from the device, which also replaces the
        /// local selection.
        /// </summary>
        public override async void RevertChanges()
        {
            // Update all changes from the Ins
            await GetStateAsync();
        }

        /// <summary>
        /// Removes the handler added in OnActivate, so the device no longer holds a reference to
        /// this screen.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            insDevice.ConfigurationChanged -= OnConfigurationChanged;
            base.OnDeactivate(close);
        }
    }

    /// <summary>
    /// Its Code, Port, Protocol and Offsets are plain auto-properties that raise no change
    /// notification; only IsWatched notifies.
    /// </summary>
    public class UsblBeaconViewModel : BindableObject
    {
        private readonly InsState state;
        private bool isWatched = false;

        public UsblBeaconViewModel(UsblBeacon usblBeacon, InsState insState, bool isWatched = false)
        {
            state = insState;
            UsblBeacon = usblBeacon;
            // Values load before the watched flag, which goes straight to its field, so
            // construction raises no notification.
            UpdateFromModel();
            this.isWatched = isWatched;
        }

        public UsblBeacon UsblBeacon { get; set; }

        public string Code { get; set; }

        public Port Port { get; set; }

        public Protocol Protocol { get; set; }

        public Engineering3D Offsets { get; set; }
        
        public bool IsWatched
        {
            get => isWatched;
            set
            {
                isWatched = value;
                NotifyOfPropertyChange(nameof(IsWatched));
            }
        }

        /// <summary>
        /// True as soon as any one of the four values differs from what the state reports for this
        /// beacon.
        /// </summary>
        public bool HasChanges()
        {
            if (this.Code != state.UsblCode(UsblBeacon))
                return true;

            if (this.Port != state.UsblPort(UsblBeacon))
                return true;

            if (this.Protocol != state.UsblProtocol(UsblBeacon))
                return true;

            if (this.Offsets != state.UsblOffset(UsblBeacon))
                return true;

            return false;
        }
        
        public void UpdateFromModel()
        {
            Code = state.UsblCode(UsblBeacon);
            Port = state.UsblPort(UsblBeacon);
            Protocol = state.UsblProtocol(UsblBeacon);
            Offsets = state.UsblOffset(UsblBeacon);
        }

        /// <summary>
        /// Queries the beacon's interface, then that input port's configuration when a port is set.
        /// Errors are shown rather than thrown, so GetStateAsync goes on with the next beacon, and
        /// the properties are reloaded either way.
        /// </summary>
        public async Task RevertChangesAsync()
        {
            try
            {
                await state.GetUsblInterfaceAsync(UsblBeacon);
                var port = state.UsblPort(UsblBeacon); 
                if(port != Port.None)
                    await state.GetInputPortConfigurationAsync(port);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                this.UpdateFromModel();
            }
        }
    }

}
