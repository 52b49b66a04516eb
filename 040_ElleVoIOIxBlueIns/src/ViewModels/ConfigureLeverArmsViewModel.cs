/*
 * Edits the INS lever arms as a list of rows backed by the device's InsState. There is one row
 * each for main, GPS, three USBL beacons, depth, DVL, secondary A to C and centre of gravity.
 * Reads run device to InsState through sequential Get…Async queries, and UpdateFromModel then
 * rebuilds every row from the cached state. Writes send each changed row through its Set…Async
 * call, followed by one SaveChangesAsync. Activation, a device ConfigurationChanged event, save
 * and revert all end in a rebuild, which drops unsaved row edits and makes the current state
 * values each row's new baseline. The event subscription is held only between OnActivate and
 * OnDeactivate.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.LocalizedResources;
using ElleVo.IO.IxBlueIns.Models;
using MessageBox = ElleVo.Framework.MessageBox;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    internal class ConfigureLeverArmsViewModel : SaveableScreen
    {
        private readonly IxBlueIns insDevice;
        /// <summary>
        /// Same InsState instance as the device's State, captured once; queries and writes update
        /// it in place and every rebuild reads from it.
        /// </summary>
        private readonly InsState state;
        private bool isBusy;
        /// <summary>
        /// Created lazily by GetStateCommand.
        /// </summary>
        private IAsyncCommand getStateCommand;

        public ConfigureLeverArmsViewModel(IxBlueIns ins)
            : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            DisplayName = "Lever Arms";
            LeverArmVMs = new ObservableCollection<LeverArmViewModel>();

            insDevice = ins;
            state = ins.State;
            // Rows exist from construction, filled from whatever the cached state already holds,
            // before any device query.
            UpdateFromModel(state);
        }

        /// <summary>
        /// async void: base activation runs only after the query finishes, so a slow port delays it.
        /// </summary>
        protected override async void OnActivate()
        {
            // Subscribing before the query means a change raised while the query below is awaited
            // also triggers a refresh.
            insDevice.ConfigurationChanged += OnConfigChanged;
            if (insDevice.IsControlPortOk())
            {
                await GetStateAsync();
                UpdateFromModel(state);
            }

            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            // Mirrors the subscription in OnActivate; without it each activation would add another
            // handler and an inactive screen would keep re-querying.
            insDevice.ConfigurationChanged -= OnConfigChanged;
            base.OnDeactivate(close);
        }

        /// <summary>
        /// Re-queries and rebuilds on each device configuration change while the screen is active;
        /// GetStateAsync catches and shows its own query errors.
        /// </summary>
        private async void OnConfigChanged(object sender, EventArgs e)
        {
            if (insDevice.IsControlPortOk())
            {
                await GetStateAsync();
                UpdateFromModel(state);
            }
        }

        public ObservableCollection<LeverArmViewModel> LeverArmVMs { get; set; }

        /// <summary>
        /// True only when the state exists, the eight lever-arm sentences checked for null have all
        /// been received, and USBL entries exist for all three beacons. Drives the HasStateToolTip
        /// text.
        /// </summary>
        public bool HasState
        {
            get
            {
                return (state != null)
                    && (state.MainLeverArmSentence != null)
                    && (state.SecondaryLeverArmASentence != null)
                    && (state.SecondaryLeverArmBSentence != null)
                    && (state.SecondaryLeverArmCSentence != null)
                    && (state.CenterOfGravityPositionSentence != null)
                    && (state.GpsLeverArmSentence != null)
                    && state.UsblLeverArmSentences.ContainsKey(UsblBeacon.USBL1)
                    && state.UsblLeverArmSentences.ContainsKey(UsblBeacon.USBL2)
                    && state.UsblLeverArmSentences.ContainsKey(UsblBeacon.USBL3)
                    && (state.DepthLeverArmSentence != null)
                    && (state.DvlLeverArmSentence != null);
            }
        }

        public string HasStateToolTip
        {
            get
            {
                // if state is read properly return info text 
                // else get the missing state
                if (HasState)
                {
                    return "Lever arm states are valid";
                }

                // list the missing states
                var missingStatesString = new StringBuilder();
                missingStatesString.AppendLine("The following states are missing:");
                if (state.MainLeverArmSentence == null)
                {
                    missingStatesString.AppendLine("Main Lever Arms");
                }

                if (state.SecondaryLeverArmASentence == null)
                {
                    missingStatesString.AppendLine("Secondary Lever Arm A");
                }

                if (state.SecondaryLeverArmBSentence == null)
                {
                    missingStatesString.AppendLine("Secondary Lever Arm B");
                }

                if (state.SecondaryLeverArmCSentence == null)
                {
                    missingStatesString.AppendLine("Secondary Lever Arm C");
                }

                if (state.CenterOfGravityPositionSentence == null)
                {
                    missingStatesString.AppendLine("Center of Gravity");
                }

                if (state.GpsLeverArmSentence == null)
                {
                    missingStatesString.AppendLine("GPS Lever Arm");
                }

                if (!state.UsblLeverArmSentences.ContainsKey(UsblBeacon.USBL1))
                {
                    missingStatesString.AppendLine("Usbl 1");
                }

                if (!state.UsblLeverArmSentences.ContainsKey(UsblBeacon.USBL2))
                {
                    missingStatesString.AppendLine("Usbl 2");
                }

                if (!state.UsblLeverArmSentences.ContainsKey(UsblBeacon.USBL3))
                {
                    missingStatesString.AppendLine("Usbl 3");
                }

                if (state.DepthLeverArmSentence == null)
                {
                    missingStatesString.AppendLine("Depth Lever Arms");
                }

                if (state.DvlLeverArmSentence == null)
                {
                    missingStatesString.AppendLine("DVL Lever Arms");
                }

                return missingStatesString.ToString();
            }
        }
        
        /// <summary>
        /// A null state counts as unchanged; otherwise any single row that differs from its
        /// baseline marks the whole screen as changed.
        /// </summary>
        private bool IsChangedFromModel(InsState value)
        {
            if (value == null)
            {
                return false;
            }

            return LeverArmVMs.Any(leverArmVm=> leverArmVm.HasChanges());
        }

        private void UpdateFromModel(InsState stateIn)
        {
            // Invoke marshals the rebuild onto the UI thread, which an ObservableCollection bound
            // to the view requires. The caller may be the ConfigurationChanged handler or code
            // resuming after an await.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Clearing drops all rows, including any unsaved edits; each new row takes the
                // current state value as its baseline.
                LeverArmVMs.Clear();
                // Each offset from the state is copied axis-for-axis into LV1 to LV3, without the
                // reordering of InsFromEngineering3D. These Strings names are the keys
                // SetStateAsync matches, so the two lists must use identical names.
                LeverArmVMs.Add(new LeverArmViewModel(Strings.MainOffsetName, new InsEngineering3D(stateIn.MainOffset())));
                LeverArmVMs.Add(new LeverArmViewModel(Strings.Gps, new InsEngineering3D(stateIn.GpsOffset())));
                LeverArmVMs.Add(new LeverArmViewModel(Strings.USBL1, new InsEngineering3D(stateIn.UsblOffset(UsblBeacon.USBL1))));
                LeverArmVMs.Add(new LeverArmViewModel(Strings.USBL2, new InsEngineering3D(stateIn.UsblOffset(UsblBeacon.USBL2))));
                LeverArmVMs.Add(new LeverArmViewModel(Strings.USBL3, new InsEngineering3D(stateIn.UsblOffset(UsblBeacon.USBL3))));
                LeverArmVMs.Add(new LeverArmViewModel(Strings.Depth, new InsEngineering3D(stateIn.DepthOffset())));
                LeverArmVMs.Add(new LeverArmViewModel(Strings.DVL, new InsEngineering3D(stateIn.DvlOffset())));
                LeverArmVMs.Add(new LeverArmViewModel(Strings.SecondaryA, new InsEngineering3D(stateIn.SecondaryAOffset())));
                LeverArmVMs.Add(new LeverArmViewModel(Strings.SecondaryB, new InsEngineering3D(stateIn.SecondaryBOffset())));
                LeverArmVMs.Add(new LeverArmViewModel(Strings.SecondaryC, new InsEngineering3D(stateIn.SecondaryCOffset())));
                LeverArmVMs.Add(new LeverArmViewModel(Strings.CenterOfGravity, new InsEngineering3D(stateIn.CenterOfGravity())));
            });

            // Raised after every rebuild because HasState and HasStateToolTip are computed from
            // the state, not stored.
            NotifyOfPropertyChange(() => HasState);
            NotifyOfPropertyChange(() => HasStateToolTip);
        }

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                NotifyOfPropertyChange("IsBusy");
            }
        }

        /// <summary>
        /// The command's enabled state comes from CanGetState, which uses IsControlPortOk;
        /// GetStateToolTip instead tests IsControlPortOpen.
        /// </summary>
        public IAsyncCommand GetStateCommand => getStateCommand ?? (getStateCommand = new AsyncDelegateCommand(GetStateAsync, CanGetState));

        /// <summary>
        /// Queries run one at a time in this order. If one throws, the later ones are skipped and
        /// the message is shown, but the rows are still rebuilt from whatever the state now holds.
        /// InvalidateRequerySuggested, run on the dispatcher, makes WPF re-evaluate CanGetState and
        /// other command guards.
        /// </summary>
        private async Task GetStateAsync()
        {
            try
            {
                IsBusy = true;
                await state.GetMainLeverArmAsync();
                await state.GetGpsLeverArmAsync();
                await state.GetGps2LeverArmAsync();
                await state.GetUsblLeverArmAsync(UsblBeacon.USBL1);
                await state.GetUsblLeverArmAsync(UsblBeacon.USBL2);
                await state.GetUsblLeverArmAsync(UsblBeacon.USBL3);
                await state.GetDvlLeverArmAsync();
                await state.GetDepthLeverArmAsync();
                await state.GetSecondaryLeverArmAAsync();
                await state.GetSecondaryLeverArmBAsync();
                await state.GetSecondaryLeverArmCAsync();
                await state.GetCenterOfGravityPositionAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                IsBusy = false;
                UpdateFromModel(state);
                Application.Current.Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);
            }
        }

        private bool CanGetState()
        {
            return insDevice.IsControlPortOk();
        }

        public string GetStateToolTip
        {
            get
            {
                if (!insDevice.IsControlPortOpen())
                {
                    return "Cannot query state - control port is not open";
                }

                return "Get all Lever Arm States";
            }
        }

        /// <summary>
        /// Sends only rows that have changes, each routed by its Name. A row's baseline is advanced
        /// right after its own write, and SaveChangesAsync runs once after all writes. If a write
        /// throws, the remaining rows are not sent and the final rebuild replaces every row from
        /// the state.
        /// </summary>
        private async Task SetStateAsync()
        {
            IsBusy = true;
            try
            {
                // Snapshot of the changed rows, so a rebuild of the collection during the awaits
                // does not disturb the loop.
                var changedLavs = LeverArmVMs.Where(l => l.HasChanges()).ToList();
                foreach (var leverArmVm in changedLavs)
                {
                    if (leverArmVm.Name == Strings.MainOffsetName)
                    {
                        await state.SetMainLeverArmAsync(leverArmVm.InsOffset);
                    }
                    else if (leverArmVm.Name == Strings.Gps)
                    {
                        await state.SetGpsLeverArmAsync(leverArmVm.InsOffset);
                    }
                    else if (leverArmVm.Name == Strings.USBL1)
                    {
                        await state.SetUsblLeverArmAsync(UsblBeacon.USBL1, leverArmVm.InsOffset);
                    }
                    else if (leverArmVm.Name == Strings.USBL2)
                    {
                        await state.SetUsblLeverArmAsync(UsblBeacon.USBL2, leverArmVm.InsOffset);
                    }
                    else if (leverArmVm.Name == Strings.USBL3)
                    {
                        await state.SetUsblLeverArmAsync(UsblBeacon.USBL3, leverArmVm.InsOffset);
                    }
                    else if (leverArmVm.Name == Strings.Depth)
                    {
                        await state.SetDepthLeverArmAsync(leverArmVm.InsOffset);
                    }
                    else if (leverArmVm.Name == Strings.DVL)
                    {
                        await state.SetDvlLeverArmAsync(leverArmVm.InsOffset);
                    }
                    else if (leverArmVm.Name == Strings.SecondaryA)
                    {
                        await state.SetSecondaryLeverArmAAsync(leverArmVm.InsOffset);
                    }
                    else if (leverArmVm.Name == Strings.SecondaryB)
                    {
                        await state.SetSecondaryLeverArmBAsync(leverArmVm.InsOffset);
                    }
                    else if (leverArmVm.Name == Strings.SecondaryC)
                    {
                        await state.SetSecondaryLeverArmCAsync(leverArmVm.InsOffset);
                    }
                    else if (leverArmVm.Name == Strings.CenterOfGravity)
                    {
                        await state.SetCenterOfGravityPositionAsync(leverArmVm.InsOffset);
                    }
                    leverArmVm.SaveChanges();
                }
                // Issued once after all per-row writes; skipped when any earlier write throws.
                await state.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                IsBusy = false;
                UpdateFromModel(state);
                Application.Current.Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);
            }
        }

        /// <summary>
        /// Change detection is per row; see IsChangedFromModel.
        /// </summary>
        public override bool HasChanges()
        {
            return IsChangedFromModel(state);
        }

        /// <summary>
        /// async void, so the caller regains control at the first await, before the device writes
        /// finish. Without an open control port nothing is written, and the rebuild below drops the
        /// edits.
        /// </summary>
        public override async void SaveChanges()
        {
            if (insDevice.IsControlPortOpen())
            {
                await SetStateAsync();
            }

            UpdateFromModel(state);
            // Refresh raises change notifications for every property once the rows are rebuilt.
            Refresh();
        }

        /// <summary>
        /// Re-reads from the device when the port is open; otherwise it only rebuilds from the
        /// cached state. In both cases the rebuild is what discards row edits, since each row's own
        /// RevertChanges does nothing.
        /// </summary>
        public override async void RevertChanges()
        {
            if (insDevice.IsControlPortOpen())
            {
                await GetStateAsync();
            }

            UpdateFromModel(state);
            Refresh();
        }
    }
}
