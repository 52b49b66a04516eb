/*
 * Tool pane that shows the status of one configurable input device. Assigning ConfigurableInput
 * builds three child screens: the raw transport traffic, the decoded telegrams and the device's
 * own view model. Their activation and deactivation are tied to this pane, and the commands
 * forward to the device view model. The pane closes itself when the device is removed. Its saved
 * layout state records only the device id, which LoadState uses to find the device again.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Collections;
using ElleVo.Common.Helpers;
using ElleVo.IODevice;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.IODevice.ViewModels;
using ElleVo.IODevice.IO;


namespace ElleVo.IO.ConfigurableInput.ViewModels
{
    /// <summary>
    /// Exported for composition with a non-shared policy, so each import receives a new instance.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StatusViewModel : Tool
    {
        ConfigurableInput configurableInput;

        public StatusViewModel()
        {
            this.DisplayName = "Configurable Input";
        }

        public ConfigurableInput ConfigurableInput 
        {
            get { return this.configurableInput;}

            set
            {
                // The old device is detached before the new one is attached, so the old device's
                // Removed event no longer closes this pane.
                if(this.configurableInput != value)
                {
                    if(this.configurableInput != null)
                    {
                        this.configurableInput.Removed -= OnDeviceRemoved;
                        this.DecodeInputViewModel = null;
                        this.TransportViewModel = null;
                    }

                    this.configurableInput = value;
                    
                    if(this.configurableInput != null)
                    {
                        this.DisplayName = this.configurableInput.Name;

                        this.configurableInput.Removed += OnDeviceRemoved;

                        // The transport view turns raw bytes into text with the ASCII converter
                        // strategy.
                        TransportViewModel = new StreamDataTransportViewModel(this.configurableInput.IoStrategy.DataTransport, new AsciiDataToStringConverterStrategy());
                        // ActivateWith and DeactivateWith make each child screen follow this
                        // pane's activation and deactivation.
                        this.TransportViewModel.ActivateWith(this);
                        this.TransportViewModel.DeactivateWith(this);

                        this.DecodeInputViewModel = new DecodeInputViewModel(this.configurableInput).RunContinuous();
                        this.DecodeInputViewModel.ActivateWith(this);
                        this.DecodeInputViewModel.DeactivateWith(this);                        

                        DeviceViewModel = this.configurableInput.CreateViewModel();
                        this.DeviceViewModel.ActivateWith(this);
                        this.DeviceViewModel.DeactivateWith(this);
                    }
                }
            }
        }

        public DeviceViewModel DeviceViewModel { get; private set; }

        public override PaneLocation PreferredLocation
        {
            get { return PaneLocation.Left; }
        }

        public override double PreferredHeight
        {
            get { return 500; }
        }

        public override double PreferredWidth
        {
            get { return 400; }
        }

        public StreamDataTransportViewModel TransportViewModel { get; private set; }

        public PeriodicScreen DecodeInputViewModel { get; private set; }

        /// <summary>
        /// These commands and properties go through DeviceViewModel, so a device must have been
        /// assigned first.
        /// </summary>
        public void ConfigureIo()
        {
            this.DeviceViewModel.ConfigureIo();
        }

        public bool CanConfigureIo
        {
            get { return this.DeviceViewModel.CanConfigureIo; }
        }

        public void ShowIo()
        {
            this.DeviceViewModel.ShowIo();
        }

        public void ConfigureDevice()
        {
            this.DeviceViewModel.ConfigureDeviceSettings();
        }

        public bool CanConfigureDevice
        {
            get { return this.DeviceViewModel.CanConfigureDeviceSettings; }
        }

        #region Event Handling

        private void OnDeviceRemoved(object sender, EventArgs e)
        {
            TryClose();
        }

        #endregion


        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // Clearing the device on close unsubscribes from Removed and drops the transport
                // and decode screens.
                this.ConfigurableInput = null;
            }

            base.OnDeactivate(close);
        }

        #region State Management

        public override XElement SaveState(XName name)
        {
            return new XElement(name,
                new XAttribute(XName.Get("DeviceId"), this.configurableInput.Id));
        }

        public override void LoadState(XElement state)
        {
            if (state == null) return;
            // A missing DeviceId attribute makes this conversion throw, and First throws when no
            // registered ConfigurableInput has that id.
            var deviceId = (Guid)state.Attribute(XName.Get("DeviceId"));

            var controller = IoC.Get<IDeviceController>();
            this.ConfigurableInput = controller.Devices.OfType<ConfigurableInput>().First(i => i.Id == deviceId);
        }

        #endregion
    }
}
