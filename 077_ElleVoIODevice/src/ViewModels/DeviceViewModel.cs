using System;
using System.Windows.Input;
using System.Linq;
using System.Collections.ObjectModel;
using ElleVo.Common;
using Caliburn.Micro;
using System.Collections.Generic;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;

namespace ElleVo.IODevice.ViewModels
{
    /// <summary>
    /// Provides a common view model for a I/O device.
    /// </summary>
    public abstract class DeviceViewModel : Caliburn.Micro.Screen
    {
        /// <summary>
        /// Built on first use of StatusPageModels and then cached, so it is called at most once per
        /// instance.
        /// </summary>
        protected abstract IList<RealTimeViewModelBase> CreateStatusPageModels();

        /// <summary>
        /// Initialize a new instance of the <see cref="DeviceViewModel"/> class.
        /// </summary>
        protected DeviceViewModel(Device device)
        {
            if (device == null)
                throw new ArgumentNullException();
            Device = device;
            IoStrategyViewModels = new ObservableCollection<IoStrategyViewModel>();
            foreach (var strategy in Device.IoStrategies)
            {
                var viewModel = new IoStrategyViewModel(strategy);
                // Each strategy panel is activated and deactivated with this view model, which
                // also starts and ends its config-changed subscription.
                viewModel.ActivateWith(this);
                viewModel.DeactivateWith(this);
                IoStrategyViewModels.Add(viewModel);
            }
        }

        /// <summary>
        /// Gets the corresponding device.
        /// </summary>
        public Device Device { get; private set; }

        /// <summary>
        /// Gets the IO view models for associated device strategies.
        /// </summary>
        public ObservableCollection<IoStrategyViewModel> IoStrategyViewModels { get; private set; }


        private ValidityStatus deviceValidityStatus;
        /// <summary>
        /// Gets the device light status.
        /// </summary>
        public ValidityStatus DeviceValidityStatus
        {
            get
            {
                return deviceValidityStatus;
            }
            set
            {
                if (value != deviceValidityStatus)
                {
                    deviceValidityStatus = value;
                    NotifyOfPropertyChange(nameof(DeviceValidityStatus));
                }
            }
        }

        /// <summary>
        /// Updates the view model data.
        /// </summary>
        public void Update()
        {
            if (Device != null)
            {
                DeviceValidityStatus = Device.ValidityStatus;

                foreach (var ioViewModel in IoStrategyViewModels)
                {
                    ioViewModel.Update();
                }
            }
        }

        /// <summary>
        /// Releases the resources (other than memory) used by the <see cref="DeviceViewModel"/>.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            // The base deactivation runs first so that child strategy panels close while Device is
            // still set.
            base.OnDeactivate(close);
            if (close)
            {
                if (StatusPageModels != null)
                {
                    // Pages are disposed only if they were ever built, so closing does not create
                    // them just to dispose them.
                    foreach (var model in StatusPageModels)
                    {
                        model.Dispose();
                    }
                }
                Device = null;
            }
        }

        #region CommandBar Commands

        /// <summary>
        /// Shows i/o configuration.
        /// </summary>
        public void ConfigureIo()
        {
            var viewModel = new ConfigureDeviceIoViewModel(Device) { DialogButtons = DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply };
            try
            {
                IoC.Get<IWindowManager>().ShowDialog(viewModel, null, null);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public virtual bool CanConfigureIo => Security.IsSupervisor;

        /// <summary>
        /// Shows i/o
        /// </summary>
        public void ShowIo()
        {
            foreach (var ioViewModel in IoStrategyViewModels)
            {
                ioViewModel.ShowIo();
            }
        }

        /// <summary>
        /// True only when every strategy can open a live view; with no strategies it is true.
        /// </summary>
        public bool CanShowIo => IoStrategyViewModels.All(i => i.CanShowIo);

        /// <summary>
        /// Allows device specific settings to be configured.
        /// </summary>
        public virtual void ConfigureDeviceSettings()
        {
        }

        public virtual bool CanConfigureDeviceSettings => Security.IsSupervisor;

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="IoStrategyViewModel"/> recording is enabled.
        /// </summary>
        public bool IsRecordingEnabled
        {
            // Reads true only when every strategy records; with no strategies it reads true.
            get => IoStrategyViewModels.All(i => i.IsRecordingEnabled);
            set
            {
                foreach (var ioViewModel in IoStrategyViewModels)
                {
                    ioViewModel.IsRecordingEnabled = value;
                }
                // One configuration-changed notice is raised for the whole device after every
                // strategy is updated.
                Device.NotifyConfigurationChanged();
            }
        }


        /// <summary>
        /// Gets a value indicating whether data is remoteable.
        /// </summary>
        public bool IsDataRemoteable => IoStrategyViewModels.Any(i => i.IsRemoteable);

        /// <summary>
        /// Gets or sets a value indicating whether network data processing is active.
        /// </summary>
        public bool IsRemoteActive
        {
            // Reads true only when every strategy has remote data on, so a mix of on and off reads
            // as off.
            get => IoStrategyViewModels.All(i => i.IsRemoteActive);
            set
            {
                foreach (var item in IoStrategyViewModels)
                {
                    item.IsRemoteActive = value;
                }
            }
        }

        /// <summary>
        /// Shows the  <see cref="DeviceStatusViewModel"/> as a <see cref="Tool"/>.
        /// </summary>
        public virtual ElleVo.Framework.Tool StatusViewModel => new DeviceStatusViewModel { Device = Device };

        #endregion //ICommand CommandBar Commands

        private IList<RealTimeViewModelBase> statusPageModels;

        /// <summary>
        /// Gets the collection of StatusPageViewModels.
        /// </summary>
        public IList<RealTimeViewModelBase> StatusPageModels
            => statusPageModels ?? (statusPageModels = CreateStatusPageModels());
    }
}
