/*
 * Edits the INS mounting angles of the main unit and up to two DVLs, shown as rows built from the
 * shared InsState. GetStateAsync asks the device for all three angle sets. SetStateAsync sends
 * only rows whose HasChanges is true, choosing the call by row name. Both set IsBusy while
 * running, show any exception in a message box and finish by rebuilding every row from state on
 * the UI dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Rotations;
using ElleVo.Framework;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.Models;
using MessageBox = ElleVo.Framework.MessageBox;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    /// <summary>
    /// Lists the mounting angles read from the INS (main, DVL and DVL 2 with their scale factors),
    /// lets each be edited and writes back only the changed ones; the same page as the lever arms.
    /// </summary>
    internal class ConfigureMountingAngleViewModel : SaveableScreen
    {
        /// <summary>
        /// Row names are the keys SetStateAsync switches on, so a row with any other name is never
        /// written.
        /// </summary>
        private const string Main = "Main";
        private const string Dvl = "DVL";
        private const string Dvl2 = "DVL 2";

        private readonly IxBlueIns insDevice;
        private readonly InsState state;
        private bool isBusy;
        private IAsyncCommand getStateCommand;

        public ConfigureMountingAngleViewModel(IxBlueIns ins)
            : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            DisplayName = "Mounting Angles";
            MountingAngleVMs = new ObservableCollection<MountingAngleViewModel>();

            insDevice = ins;
            state = ins.State;
            UpdateFromModel(state);
        }

        /// <summary>
        /// Reads fresh angles only when the control port reports OK; otherwise the rows built in
        /// the constructor from cached state stay. base.OnActivate runs only after the read.
        /// </summary>
        protected override async void OnActivate()
        {
            if (insDevice.IsControlPortOk())
            {
                await GetStateAsync();
            }

            base.OnActivate();
        }

        public ObservableCollection<MountingAngleViewModel> MountingAngleVMs { get; }

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                NotifyOfPropertyChange(nameof(IsBusy));
            }
        }

        public IAsyncCommand GetStateCommand => getStateCommand ?? (getStateCommand = new AsyncDelegateCommand(GetStateAsync, () => insDevice.IsControlPortOk()));

        /// <summary>
        /// Runs on the UI dispatcher because it is also called after awaits. It clears and re-adds
        /// the rows: a null sentence gives no row, and with no application nothing is rebuilt.
        /// </summary>
        private void UpdateFromModel(InsState stateIn)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                MountingAngleVMs.Clear();
                if (stateIn?.MainMountingAngleSentence != null)
                {
                    MountingAngleVMs.Add(new MountingAngleViewModel(Main, new Rotation3D(stateIn.MainMountingAngleSentence.MountingAngles)));
                }

                if (stateIn?.DvlMountingAngleSentence != null)
                {
                    MountingAngleVMs.Add(new DvlMountingAngleViewModel(Dvl, new Rotation3D(stateIn.DvlMountingAngleSentence.MountingAngles), stateIn.DvlMountingAngleSentence.ScaleFactor));
                }

                if (stateIn?.Dvl2MountingAngleSentence != null)
                {
                    MountingAngleVMs.Add(new DvlMountingAngleViewModel(Dvl2, new Rotation3D(stateIn.Dvl2MountingAngleSentence.MountingAngles), stateIn.Dvl2MountingAngleSentence.ScaleFactor));
                }
            });
        }

        /// <summary>
        /// An exception stops the remaining reads. The finally block still rebuilds rows from
        /// cached state and asks WPF to requery commands, so GetStateCommand's enablement is
        /// refreshed.
        /// </summary>
        private async Task GetStateAsync()
        {
            try
            {
                IsBusy = true;
                await state.GetMainMountingAngleAsync();
                await state.GetDvlMountingAngleAsync();
                await state.GetDvl2MountingAngleAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                IsBusy = false;
                UpdateFromModel(state);
                Application.Current?.Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);
            }
        }

        /// <summary>
        /// Writes run one at a time, and the first failure stops the rest. Rows are rebuilt from
        /// state either way, which replaces any edits not yet sent.
        /// </summary>
        private async Task SetStateAsync()
        {
            IsBusy = true;
            try
            {
                foreach (var vm in MountingAngleVMs.Where(i => i.HasChanges()).ToList())
                {
                    switch (vm.Name)
                    {
                        case Main:
                            // Only the main write also passes the firmware version from the device
                            // configuration.
                            await state.SetMainMountingAngleAsync(vm.MountingAngle, insDevice.Config.FirmwareVersion);
                            break;
                        case Dvl:
                            // Rows named DVL or DVL 2 are built as DvlMountingAngleViewModel, so
                            // this cast holds.
                            await state.SetDvlMountingAngleAsync(vm.MountingAngle, ((DvlMountingAngleViewModel)vm).ScaleFactor);
                            break;
                        case Dvl2:
                            await state.SetDvl2MountingAngleAsync(vm.MountingAngle, ((DvlMountingAngleViewModel)vm).ScaleFactor);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                IsBusy = false;
                UpdateFromModel(state);
            }
        }

        public override bool HasChanges()
        {
            return MountingAngleVMs.Any(i => i.HasChanges());
        }

        /// <summary>
        /// Writes only if the control port is open, which is a different check from the OK test
        /// used for reads. Because the method is async void, callers do not wait for the write to
        /// finish.
        /// </summary>
        public override async void SaveChanges()
        {
            if (insDevice.IsControlPortOpen())
            {
                await SetStateAsync();
            }

            UpdateFromModel(state);
        }

        /// <summary>
        /// Re-reads from the device when the port is open; either way the rows end up rebuilt from
        /// state.
        /// </summary>
        public override async void RevertChanges()
        {
            if (insDevice.IsControlPortOpen())
            {
                await GetStateAsync();
            }

            UpdateFromModel(state);
        }
    }
}
