/*
 * Device view model for the Modbus device, supplying its status pages and opening its settings
 * dialog. The first page shows the request history and the second shows the device's DataSource.
 * Configuration runs as a dialog over a ConfigureViewModel for the same device.
 */
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

namespace ElleVo.IO.Modbus.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private Modbus modbus;

        public MainViewModel(Modbus modbus) : base(modbus)
        {
            this.modbus = modbus;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
            {
                new StatusPageViewModel(modbus),
                new DataSourceViewModel(modbus.DataSource),
            };
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                // The dictionary passes window settings to the dialog: no taskbar entry,
                // resizable, and sized to its content's width.
                DialogHelper.ShowDialog(new ConfigureViewModel(modbus), null, new Dictionary<string, object>()
                {
                    {"Owner ", Application.Current.MainWindow},
                    {"ShowInTaskbar", false},
                    {"ResizeMode", ResizeMode.CanResize},
                    {"SizeToContent", SizeToContent.Width}
                });
            }
            catch (Exception e)
            {
                // Any failure while opening or running the dialog is written to Trace and
                // swallowed, so it does not reach the caller.
                Trace.WriteLine(string.Format("Failed to configure Configurable Input device: {0}", e.Message));
            }
        }
    }
}
