using System;
using System.Linq;
using System.Windows.Input;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.Services;

namespace ElleVo.IODevice.ViewModels
{
    /// <summary>
    /// UI to display device data and status.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DeviceStatusViewModel : Tool
    {
        private Device device;
        private DeviceViewModel deviceViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceStatusViewModel"/> class.
        /// </summary>
        public DeviceStatusViewModel()
        {
            StatusPageModels = new AddRangeObservableCollection<RealTimeViewModelBase>();
        }

        /// <summary>
        /// Gets or sets the device for display.
        /// </summary>
        public Device Device
        {
            get => device;
            set
            {
                if (device != value)
                {
                    if (device != null)
                    {
                        // Handlers come off the old device before the new one is attached, so a
                        // single panel never follows two devices.
                        device.ConfigurationChanged -= OnDeviceConfigurationChanged;
                        device.Removed -= OnDeviceRemoved;
                        DeviceViewModel = null;
                    }
                    device = value;
                    if (device != null)
                    {
                        DisplayName = device.Name;
                        device.ConfigurationChanged += OnDeviceConfigurationChanged;
                        device.Removed += OnDeviceRemoved;
                        // Each device assignment builds a new device view model; the previous one
                        // is deactivated by the DeviceViewModel setter.
                        DeviceViewModel = device.CreateViewModel();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the view model for the backing device.
        /// </summary>
        public DeviceViewModel DeviceViewModel
        {
            get => deviceViewModel;
            set
            {
                if (deviceViewModel != value)
                {
                    if (deviceViewModel != null)
                    {
                        // Deactivating with close disposes the old status pages and releases its
                        // device before the list is cleared.
                        deviceViewModel.TryDeactivate(true);
                        StatusPageModels.Clear();
                    }

                    deviceViewModel = value;

                    if (deviceViewModel != null)
                    {
                        // The device view model creates its page list once, so the same page
                        // objects are shown again if it is reattached.
                        StatusPageModels.Reset(deviceViewModel.StatusPageModels);
                        deviceViewModel.TryActivate();
                    }

                    NotifyOfPropertyChange(nameof(DeviceViewModel));
                }
            }
        }

        /// <summary>
        /// Gets the collection of StatusPageViewModels.
        /// </summary>
        public AddRangeObservableCollection<RealTimeViewModelBase> StatusPageModels { get; private set; }

        /// <summary>
        /// Gets the preferred pane location.
        /// </summary>
        public override PaneLocation PreferredLocation => PaneLocation.Left;

        /// <summary>
        /// Gets the preferred pane height.
        /// </summary>
        public override double PreferredHeight => 500;

        /// <summary>
        /// Gets the preferred pane width.
        /// </summary>
        public override double PreferredWidth => 400;

        /// <summary>
        /// Called when the device configuration is changed.
        /// </summary>
        private void OnDeviceConfigurationChanged(object sender, EventArgs e)
        {
            DisplayName = device.Name;
        }

        /// <summary>
        /// Called when the device is removed.
        /// </summary>
        private void OnDeviceRemoved(object sender, EventArgs e)
        {
            // The panel closes when its device is removed, and closing then releases the device
            // through OnDeactivate.
            TryClose();
        }

        #region Screens

        /// <summary>
        /// Invoked when the screen should be deactivated.
        /// </summary>
        /// <param name="close">Indicates whether to close.</param>
        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                Device = null;
            }
            base.OnDeactivate(close);
        }
        
        #endregion
        #region Commands

        /// <summary>
        /// Shows i/o configuration.
        /// </summary>
        public ICommand ConfigureIoCommand => new RelayCommand((param) => ConfigureIo(), (param) => CanConfigureIo);

        /// <summary>
        /// Shows i/o configuration.
        /// </summary>
        public void ConfigureIo() => DeviceViewModel?.ConfigureIo();
        public bool CanConfigureIo => DeviceViewModel?.CanConfigureIo == true;

        /// <summary>
        /// Shows i/o.
        /// </summary>
        public ICommand ShowIoCommand => new RelayCommand((param) => ShowIo());

        /// <summary>
        /// Shows i/o.
        /// </summary>
        public void ShowIo()
        {
            DeviceViewModel?.ShowIo();
        }

        /// <summary>
        /// Shows configuration dialog.
        /// </summary>
        public ICommand ConfigureDeviceCommand => new RelayCommand((param) => ConfigureDevice(), (param) => CanConfigureDevice);

        /// <summary>
        /// Shows configuration dialog.
        /// </summary>
        public void ConfigureDevice() => DeviceViewModel?.ConfigureDeviceSettings();
        public bool CanConfigureDevice => DeviceViewModel?.CanConfigureDeviceSettings == true;

        #endregion Commands
        #region Overrides

        /// <summary>
        /// Save state
        /// </summary>
        public override XElement SaveState(XName name)
        {
            // Only the device id is stored; the panel is rebuilt from it on load, so this needs a
            // device to be set.
            return new XElement(name,
                new XAttribute("DeviceId", device.Id));
        }

        /// <summary>
        /// Updates the state.
        /// </summary>
        public override void LoadState(XElement state)
        {
            if (state == null)
            {
                return;
            }
            // The id is read back from the saved layout, and First throws if no loaded device
            // still has that id.
            var deviceId = (Guid)state.Attribute("DeviceId");

            var deviceService = IoC.Get<IDeviceController>();
            Device = deviceService.Devices.First(i => i.Id == deviceId);
        }
        #endregion Overrides
    }
}
