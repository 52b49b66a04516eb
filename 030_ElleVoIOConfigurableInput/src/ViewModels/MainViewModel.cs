/*
 * Device view model for a configurable input device. It supplies the status pane and one status
 * page for the device's data transport. It also opens a settings dialog whose confirmed result
 * saves the device.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.Framework;
using ElleVo.IODevice.IO.ViewModels;

namespace ElleVo.IO.ConfigurableInput.ViewModels 
{
    public class MainViewModel : DeviceViewModel
    {
        private readonly ConfigurableInput configurableInput;

        public MainViewModel(ConfigurableInput configurableInput)
            : base(configurableInput)
        {
            this.configurableInput = configurableInput;
        }

        public override Framework.Tool StatusViewModel
        {
            // Each read builds a new StatusViewModel bound to this device rather than returning a
            // cached one.
            get { return new StatusViewModel { ConfigurableInput = this.configurableInput }; }
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // The transport is cast to AsciiDataTransport, so a transport of another type is
            // passed on as null.
            return new RealTimeViewModelBase[] { new ElleVo.IODevice.IO.ViewModels.StreamDataTransportViewModel(configurableInput.IoStrategy.DataTransport as AsciiDataTransport) };
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                var vm = new ConfigureViewModel(this.configurableInput);
                var dialogProperties = new Dictionary<string, object>()
                {                    
                    {"WindowStyle" , WindowStyle.SingleBorderWindow},
                    {"ShowInTaskbar",false}
                };


                var reusult = DialogHelper.ShowDialog(vm, null, dialogProperties);
                // The device is saved only when the dialog returns true. Any other result skips
                // the save.
                if (reusult == true)
                {
                    this.configurableInput.Save();
                }
            }
            catch (Exception e)
            {
                // A failure while building or showing the dialog, or while saving, is shown as a
                // warning and written to the trace instead of propagating.
                string errorMessage = "Failed to configure Configurable Input device: " + e.Message;
                Framework.MessageBox.Show(errorMessage, "Error", Framework.MessageBoxButton.OK, Framework.MessageBoxImage.Warning);
                System.Diagnostics.Trace.WriteLine(errorMessage);
            }
        }
    }
}
