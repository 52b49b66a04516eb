/*
 * Presents a DeviceController's devices as a bottom-docked tool pane, with one DeviceViewModel per
 * device in the order the controller lists them. UpdateData refreshes the children on each
 * periodic tick. The constructor builds the initial list and subscribes to CollectionChanged,
 * whose handler adds, removes or reorders child view models as the controller changes. The
 * commands act on the DeviceViewModel passed as the parameter and are gated by Security roles and
 * by the static DeviceControlOption flags. Closing the pane detaches it from the controller and
 * closes every child.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Caliburn.Micro;

using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Framework.Services;
using ElleVo.IODevice;
using ElleVo.IODevice.Events;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.Devices.ViewModels
{
    public class DevicesViewModel : DispatchPeriodicTool
    {
        DeviceController deviceController;
        public DevicesViewModel(DeviceController deviceController)
        {
            // A controller is required: the constructor enumerates its Devices, and the commands
            // call into it.
            if (deviceController == null)
                throw new ArgumentNullException();

            DisplayName = "IO Devices";
            // Assigning through the property rather than the field also subscribes
            // OnDeviceCollectionChanged.
            DeviceController = deviceController;
            DeviceViewModels = new ObservableCollection<DeviceViewModel>();
            foreach (Device device in deviceController.Devices)
            {
                // A device whose CreateViewModel returns null gets no entry, so the list can hold
                // fewer entries than the controller has devices.
                DeviceViewModel vm = device.CreateViewModel();
                if (vm != null)
                {
                    // ActivateWith and DeactivateWith tie each child's lifecycle to this pane, so
                    // the children activate and deactivate along with it.
                    vm.ActivateWith(this);
                    vm.DeactivateWith(this);
                    DeviceViewModels.Add(vm);
                }
            }
            Start();
        }

        private DeviceController DeviceController
        {
            get { return deviceController; }
            // The old controller is unhooked before the switch so its events stop reaching this
            // pane; assigning null detaches completely, which is what closing does.
            set
            {
                if (deviceController != null)
                    deviceController.CollectionChanged -= OnDeviceCollectionChanged;
                deviceController = value;
                if (deviceController != null)
                    deviceController.CollectionChanged += OnDeviceCollectionChanged;
            }
        }

        public IEnumerable<string> NewDeviceTypes
        {
            // Device type names sorted in ascending order; these are the strings AddDeviceCommand
            // expects as its parameter.
            get { return DeviceController.AvailableDeviceOptions.OrderBy(i => i); }
        }

        /// <summary>
        /// Filled in the constructor and then changed only by OnDeviceCollectionChanged.
        /// </summary>
        public ObservableCollection<DeviceViewModel> DeviceViewModels { get; protected set; }

        DeviceViewModel selectedDeviceVM;
        /// <summary>
        /// A change of selection also raises notices for ShowFileWriteButton, its tooltip and
        /// image, and IsDataRemoteable, because each is derived from the selected device.
        /// </summary>
        public DeviceViewModel SelectedDeviceVM { get { return selectedDeviceVM; } set { if (value != selectedDeviceVM) { selectedDeviceVM = value; NotifyOfPropertyChange(nameof(SelectedDeviceVM)); NotifyOfPropertyChange(nameof(ShowFileWriteButton)); NotifyOfPropertyChange(nameof(ToggleWriteToFileOnOffToolTip)); NotifyOfPropertyChange(nameof(ToggleWriteToFileOnOffButtonImage)); NotifyOfPropertyChange(nameof(IsDataRemoteable)); } } }

        public string ToggleWriteToFileOnOffToolTip
        {
            get
            {
                // Empty unless the selected device's current channel is a FileIOChannel. In that
                // case it returns the disable text while the channel is open and the enable text
                // while it is closed.
                if (SelectedDeviceVM != null && SelectedDeviceVM.Device.IoStrategy?.IOChannel is FileIOChannel)
                {
                    if (SelectedDeviceVM.Device.IoStrategy?.IOChannel?.IsOpen ?? false)
                        return ElleVo.Devices.LocalizedResources.Strings.ToggleWriteToFileDisableToolTip;
                    else
                        return ElleVo.Devices.LocalizedResources.Strings.ToggleWriteToFileEnableToolTip;
                }
                else
                    return string.Empty;
            }
        }

        public ImageSource ToggleWriteToFileOnOffButtonImage
        {
            get
            {
                // Uses the same tests as the tooltip: null unless a file channel is selected, one
                // image while the channel is open and the other while it is closed.
                if (SelectedDeviceVM != null && SelectedDeviceVM.Device.IoStrategy?.IOChannel is FileIOChannel)
                {
                    if (SelectedDeviceVM.Device.IoStrategy?.IOChannel?.IsOpen ?? false)
                        return new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/FloppyDiskXed.png"));
                    else
                        return new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/FloppyDisk.png"));
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Keeps DeviceViewModels in step with the controller's device events. Any exception thrown
        /// while handling an event is caught and discarded.
        /// </summary>
        private void OnDeviceCollectionChanged(object sender, DeviceCollectionChangedEventArgs e)
        {
            try
            {
                if (e is DeviceAddedEventArgs)
                {
                    DeviceViewModel vm = e.Device.CreateViewModel();
                    if (vm != null)
                    {
                        vm.ActivateWith(this);
                        vm.DeactivateWith(this);
                        // Unlike the constructor, a device added later is activated at once
                        // through TryActivate, since ActivateWith only reacts to this pane's later
                        // activations.
                        vm.TryActivate();
                        DeviceViewModels.Add(vm);
                    }
                }
                else if (e is DeviceRemovedEventArgs)
                {
                    // The view model is found by device Id rather than by reference, then taken
                    // out of the list before it is closed.
                    DeviceViewModel vm = DeviceViewModels.FirstOrDefault(d => d.Device.Id == e.Device.Id);
                    if (vm != null)
                    {
                        DeviceViewModels.Remove(vm);
                        vm.TryDeactivate(close: true);
                    }
                }
                else if (e is DeviceIndexChangedEventArgs)
                {
                    DeviceIndexChangedEventArgs eArgs = (DeviceIndexChangedEventArgs)e;
                    // List positions are taken to match the controller's indexes. For example,
                    // OldIndex 2 and NewIndex 1 swap the second and third entries.
                    DeviceViewModels.Move(eArgs.OldIndex, eArgs.NewIndex);
                }
            }
            catch { }
        }        

        #region Commands
        #region AddDeviceCommand
        RelayCommand addDeviceCommand;
        public ICommand AddDeviceCommand
        {
            get
            {
                // Created on first access and then reused. A non-string parameter becomes null,
                // which CanAddDevice rejects.
                if (addDeviceCommand == null)
                {
                    addDeviceCommand = new RelayCommand(
                        param => this.AddDevice(param as string),
                        param => this.CanAddDevice(param as string));
                }
                return addDeviceCommand;
            }
        }

        private void AddDevice(string deviceTypeName)
        {            
            try
            {
                Device newDevice = deviceController.CreateDevice(deviceTypeName);
                if (newDevice != null)
                {
                    //Ensure new device name is unique
                    int i = 1;
                    string newName = deviceTypeName;
                    // Tries the bare type name first and then numbered suffixes until no device
                    // has the name. With "Pump" and "Pump(1)" taken, the loop tries Pump, then
                    // Pump(1), and settles on Pump(2).
                    while (deviceController.Devices.Any(scd => scd.Name == newName))
                        newName = $"{deviceTypeName}({i++})";
                    newDevice.Name = newName;

                    //start device IO strategies, show device io dialog, then save if ok
                    foreach (IoStrategy iostrategy in newDevice.IoStrategies)
                        iostrategy.Start();        
                    // The new device's IO strategies run while the configuration dialog is open
                    // and are stopped again if the dialog is not confirmed.
                    ConfigureDeviceIoViewModel viewModelIO = new ConfigureDeviceIoViewModel(newDevice);
                    bool? result = IoC.Get<IWindowManager>().ShowDialog(viewModelIO);
                    // A null dialog result counts as cancel; only true hands the device to the
                    // controller.
                    if (result.GetValueOrDefault())
                        deviceController.AddDevice(newDevice);
                    else
                        foreach (IoStrategy iostrategy in newDevice.IoStrategies)
                            iostrategy.Stop();
                }
            }
            catch (Exception e)
            {
                // A failure anywhere in creation, configuration or adding is shown to the user
                // instead of propagating.
                ElleVo.Framework.MessageBox.Show($"Failed to add device of type {deviceTypeName}.\r\n{e.Message}", "Error", ElleVo.Framework.MessageBoxButton.OK, ElleVo.Framework.MessageBoxImage.Error);
            }
        }


        private bool CanAddDevice(string deviceTypeName)
        {
            // Adding needs administrator rights and a non-empty type name.
            return !string.IsNullOrEmpty(deviceTypeName) && Security.IsAdministrator;
        }
        #endregion AddDeviceCommand

        #region DeleteDeviceCommand
        RelayCommand deleteDeviceCommand;
        public ICommand DeleteDeviceCommand
        {
            get
            {
                if (deleteDeviceCommand == null)
                {
                    deleteDeviceCommand = new RelayCommand(
                        param => this.DeleteDevice(param as DeviceViewModel),
                        param => this.CanDeleteDevice(param as DeviceViewModel));
                }
                return deleteDeviceCommand;
            }
        }

        private void DeleteDevice(DeviceViewModel item)
        {
            // This method never touches DeviceViewModels; the list changes only when
            // OnDeviceCollectionChanged receives a removal event.
            if (item == null || item.Device == null)
                return;
            if (ElleVo.Framework.MessageBox.Show($"Do you want to delete device {item.Device.Name}?", "Confirmation", ElleVo.Framework.MessageBoxButton.YesNo, ElleVo.Framework.MessageBoxImage.Question) == ElleVo.Framework.MessageBoxResult.Yes)
            {
                try
                {
                    // Only a Yes answer reaches the removal, and a failed removal is reported in a
                    // message box.
                    deviceController.RemoveDevice(item.Device); 
                }
                catch (Exception e)
                {
                    ElleVo.Framework.MessageBox.Show($"Failed to delete device {item.Device.Name}.\r\n{e.Message}", "Error", ElleVo.Framework.MessageBoxButton.OK, ElleVo.Framework.MessageBoxImage.Error);
                }
            }
        }

        private bool CanDeleteDevice(DeviceViewModel item)
        {
            return item != null && Security.IsAdministrator;
        }
        #endregion DeleteDeviceCommand

        #region MoveDeviceUpCommand
        RelayCommand moveDeviceUpCommand;
        public ICommand MoveDeviceUpCommand
        {
            get
            {
                if (moveDeviceUpCommand == null)
                {
                    moveDeviceUpCommand = new RelayCommand(
                        param => this.MoveDeviceUp(param as DeviceViewModel),
                        param => this.CanMoveDeviceUp(param as DeviceViewModel));
                }
                return moveDeviceUpCommand;
            }
        }

        private void MoveDeviceUp(DeviceViewModel item)
        {
            // Execute repeats the null checks because it can be invoked without CanExecute being
            // consulted.
            if (item == null || item.Device == null || deviceController == null)
                return;
            deviceController.MoveDeviceUp(item.Device);
        }

        private bool CanMoveDeviceUp(DeviceViewModel item)
        {
            // Reordering checks IsSupervisor, while adding, deleting and configuring check
            // IsAdministrator; the controller also decides whether the device can move further.
            return item != null && deviceController != null && deviceController.CanMoveDeviceUp(item.Device) && Security.IsSupervisor;
        }
        #endregion MoveDeviceUpCommand

        #region MoveDeviceDownCommand
        RelayCommand moveDeviceDownCommand;
        public ICommand MoveDeviceDownCommand
        {
            get
            {
                if (moveDeviceDownCommand == null)
                {
                    moveDeviceDownCommand = new RelayCommand(
                        param => this.MoveDeviceDown(param as DeviceViewModel),
                        param => this.CanMoveDeviceDown(param as DeviceViewModel));
                }
                return moveDeviceDownCommand;
            }
        }

        private void MoveDeviceDown(DeviceViewModel item)
        {
            if (item == null || item.Device == null || deviceController == null)
                return;
            deviceController.MoveDeviceDown(item.Device); 
        }

        private bool CanMoveDeviceDown(DeviceViewModel item)
        {
            return item != null && deviceController != null && deviceController.CanMoveDeviceDown(item.Device) && Security.IsSupervisor;
        }
        #endregion MoveDeviceDownCommand

        #region ShowDeviceWindowCommand
        DelegateCommand<DeviceViewModel> showDeviceWindowCommand;
        public ICommand ShowDeviceWindowCommand
        {
            get
            {
                if (showDeviceWindowCommand == null)
                {
                    showDeviceWindowCommand = new DelegateCommand<DeviceViewModel>(
                        param => this.ShowDeviceWindow(param),
                        param => param != null);
                }
                return showDeviceWindowCommand;
            }
        }

        private async void ShowDeviceWindow(DeviceViewModel deviceViewModel)
        {
            if (deviceViewModel != null)
                await Show.ShowToolAsync(deviceViewModel.StatusViewModel);
        }
        #endregion ShowDeviceWindowCommand

        #region ConfigureDeviceCommsCommand        
        RelayCommand configureDeviceCommsCommand;
        public ICommand ConfigureDeviceCommsCommand
        {
            get
            {
                if (configureDeviceCommsCommand == null)
                {
                    configureDeviceCommsCommand = new RelayCommand(
                        param => this.ConfigureDeviceComms(param as DeviceViewModel),
                        param => this.CanConfigureDeviceComs(param as DeviceViewModel));
                }
                return configureDeviceCommsCommand;
            }
        }

        private void ConfigureDeviceComms(DeviceViewModel deviceViewModel)
        {
            if (deviceViewModel != null)
                deviceViewModel.ConfigureIo();
            // Reconfiguring can change the device's channel type, which decides whether the
            // file-write button, tooltip and image apply, so all three are re-notified. This
            // happens even when no view model was passed.
            NotifyOfPropertyChange(nameof(ShowFileWriteButton));
            NotifyOfPropertyChange(nameof(ToggleWriteToFileOnOffToolTip));
            NotifyOfPropertyChange(nameof(ToggleWriteToFileOnOffButtonImage));
        }

        private bool CanConfigureDeviceComs(DeviceViewModel deviceViewModel)
        {
            // The role check runs first, and the view model then decides whether its IO can be
            // configured.
            if (!Security.IsAdministrator)
                return false;
            else
                return deviceViewModel != null && deviceViewModel.CanConfigureIo;
        }
        #endregion ConfigureDeviceCommsCommand

        #region ConfigureDeviceSettingsCommand        
        RelayCommand configureDeviceSettingsCommand;
        public ICommand ConfigureDeviceSettingsCommand
        {
            get
            {
                if (configureDeviceSettingsCommand == null)
                {
                    configureDeviceSettingsCommand = new RelayCommand(
                        param => this.ConfigureDeviceSettings(param as DeviceViewModel),
                        param => this.CanConfigureDeviceSettings(param as DeviceViewModel));
                }
                return configureDeviceSettingsCommand;
            }
        }

        private void ConfigureDeviceSettings(DeviceViewModel deviceViewModel)
        {
            if (deviceViewModel != null)
                deviceViewModel.ConfigureDeviceSettings();
        }

        private bool CanConfigureDeviceSettings(DeviceViewModel deviceViewModel)
        {
            if (!Security.IsAdministrator)
                return false;
            else
                return deviceViewModel != null && deviceViewModel.CanConfigureDeviceSettings;
        }
        #endregion ConfigureDeviceSettingsCommand

        #region ShowCommsCommand
        RelayCommand showCommsCommand;
        public ICommand ShowCommsCommand
        {
            get
            {
                if (showCommsCommand == null)
                {
                    showCommsCommand = new RelayCommand(
                        param => this.ShowComms(param as DeviceViewModel),
                        param => param is DeviceViewModel);
                }
                return showCommsCommand;
            }
        }

        private void ShowComms(DeviceViewModel deviceViewModel)
        {
            if (deviceViewModel != null)
                deviceViewModel.ShowIo();
        }
        #endregion ShowCommsCommand

        #region ToggleRecordingOnOffCommand
        RelayCommand toggleRecordingOnOffCommand;
        public ICommand ToggleRecordingOnOffCommand
        {
            get
            {
                if (toggleRecordingOnOffCommand == null)
                {
                    toggleRecordingOnOffCommand = new RelayCommand(
                        param => this.ToggleRecordingOnOff(param as DeviceViewModel),
                        param => param is DeviceViewModel);
                }
                return toggleRecordingOnOffCommand;
            }
        }

        private void ToggleRecordingOnOff(DeviceViewModel deviceViewModel)
        {
            // Flips the device's recording flag.
            if (deviceViewModel != null)
                deviceViewModel.IsRecordingEnabled = !deviceViewModel.IsRecordingEnabled;
        }
        #endregion ToggleRecordingOnOffCommand

        #region ToggleWriteToFileOnOffCommand
        RelayCommand toggleWriteToFileOnOffCommand;
        public ICommand ToggleWriteToFileOnOffCommand
        {
            get { return toggleWriteToFileOnOffCommand ?? (toggleWriteToFileOnOffCommand = new RelayCommand(param => this.ToggleWriteToFileOnOff(param as DeviceViewModel), param => CanToggleWriteToFileOnOff(param as DeviceViewModel))); }
        }

        private bool CanToggleWriteToFileOnOff(DeviceViewModel deviceViewModel)
        {
            // Allowed only when the device's current channel is a FileIOChannel; a null anywhere
            // along the chain disallows it.
            return deviceViewModel?.Device?.IoStrategy?.IOChannel is FileIOChannel;
        }

        private void ToggleWriteToFileOnOff(DeviceViewModel deviceViewModel)
        {
            FileIOChannel channel = deviceViewModel.Device.IoStrategy?.IOChannel as FileIOChannel;
            if (channel == null)
                return;

            // With the channel open, the file strategy is disabled and the channel stopped; with
            // it closed, the strategy is enabled and the channel started. The device is saved in
            // either case.
            if (channel.IsOpen)
            {
                channel.FileIOStrategy.Enabled = false;
                channel.Stop();
            }
            else
            {
                channel.FileIOStrategy.Enabled = true;
                channel.Start();
            }

            deviceViewModel.Device.Save();

            // ShowFileWriteButton is not re-notified because the channel type has not changed.
            NotifyOfPropertyChange(nameof(ToggleWriteToFileOnOffToolTip));
            NotifyOfPropertyChange(nameof(ToggleWriteToFileOnOffButtonImage));
        }
        #endregion ToggleWriteToFileOnOffCommand

        #region ToggleRemoteDataCommand
        RelayCommand toggleRemoteDataCommand;
        public ICommand ToggleRemoteDataCommand
        {
            get
            {
                if (toggleRemoteDataCommand == null)
                {
                    toggleRemoteDataCommand = new RelayCommand(
                        param => this.ToggleRemoteData(param as DeviceViewModel),
                        param => param is DeviceViewModel);
                }
                return toggleRemoteDataCommand;
            }
        }

        private void ToggleRemoteData(DeviceViewModel deviceViewModel)
        {
            if (deviceViewModel != null)
                deviceViewModel.IsRemoteActive = !deviceViewModel.IsRemoteActive;
        }
        #endregion ToggleRemoteDataCommand
        #endregion Commands

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // On close, detaching the controller first stops further collection events, and
                // then each child is closed. A plain deactivation keeps both the subscription and
                // the children.
                DeviceController = null;
                foreach (DeviceViewModel vm in DeviceViewModels)
                    vm.TryDeactivate(close: true);
            }
            base.OnDeactivate(close);
        }

        public override PaneLocation PreferredLocation
        {
            get
            {
                return ElleVo.Framework.Services.PaneLocation.Bottom;
            }
        }

        public override double PreferredHeight
        {
            get
            {
                // The preferred height of this pane when it is docked at the bottom.
                return 250;
            }
        }

        #region DispatchPeriodicTool Override Functions
        protected override void UpdateData()
        {
            try
            {
                // Iterates an array copy so collection changes made during an update do not break
                // the loop. An exception ends this pass quietly, so later devices miss that
                // update.
                foreach (DeviceViewModel deviceViewModel in DeviceViewModels.ToArray())
                    deviceViewModel.Update();
            }
            catch (Exception) { }
        }
        #endregion DispatchPeriodicTool Override Functions

        #region UI Helpers
        public bool ShowConfigureDeviceComms
        {
            get
            {
                // These flags come from the static DeviceControlOption on the DeviceController
                // type, so they are shared by all panes rather than taken from this pane's
                // controller instance.
                return Devices.DeviceController.DeviceControlOption.HasFlag(DeviceControlOptions.ConfigureComms);
            }
        }

        public bool ShowConfigureDeviceSettings
        {
            get
            {
                return Devices.DeviceController.DeviceControlOption.HasFlag(DeviceControlOptions.ConfigureDevice);
            }
        }

        public bool ShowShowDeviceWindow
        {
            get
            {
                return Devices.DeviceController.DeviceControlOption.HasFlag(DeviceControlOptions.DeviceStatusWindow);
            }
        }

        public bool ShowShowComms
        {
            get
            {
                return Devices.DeviceController.DeviceControlOption.HasFlag(DeviceControlOptions.ShowComms);
            }
        }

        public bool ShowToggleRecording
        {
            get
            {
                return Devices.DeviceController.DeviceControlOption.HasFlag(DeviceControlOptions.RecordingButtonAndStatusColumn);
            }
        }

        public bool ShowFileWriteButton
        {
            // show file write button if selected device's IO type is file and enabled
            get
            {
                // Needs both a selected device with a file channel and the WriteToFileButton
                // option; whether the channel is open does not matter here.
                return SelectedDeviceVM?.Device.IoStrategy?.IOChannel is FileIOChannel && Devices.DeviceController.DeviceControlOption.HasFlag(DeviceControlOptions.WriteToFileButton);
            }
        }

        public bool IsDataRemoteable
        {
            get 
            {
                // Remote data is offered only when running as a remote monitor; otherwise this is
                // false whatever device is selected.
                if (Config.IsRemoteMonitor)
                    return SelectedDeviceVM?.IsDataRemoteable ?? false;
                else
                    return false;
            }
        }
        #endregion UI Helpers        
    }
}
