/*
 * Device view model for the Modbus master. It has the same shape as the device view model but uses
 * the master status page and the master configuration dialog, and its second status page shows the
 * master's DataSource.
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
    internal class MasterMainViewModel : DeviceViewModel
    {
        private ModbusMaster modbus;

        public MasterMainViewModel(ModbusMaster modbus) : base(modbus)
        {
            this.modbus = modbus;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
            {
                new MasterStatusPageViewModel(modbus),
                new DataSourceViewModel(modbus.DataSource),
            };
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                // Opened as a resizable single-border window with no taskbar entry.
                DialogHelper.ShowDialog(new ConfigureMasterViewModel(modbus), null, new Dictionary<string, object>()
                {
                    {"WindowStyle", WindowStyle.SingleBorderWindow},
                    {"ShowInTaskbar", false},
                    {"ResizeMode", ResizeMode.CanResize},
                });
            }
            catch (Exception e)
            {
                // Errors are written to Trace and swallowed, so the caller carries on.
                Trace.WriteLine(string.Format("Failed to configure modbus master input device: {0}", e.Message));
            }
        }
    }
}
