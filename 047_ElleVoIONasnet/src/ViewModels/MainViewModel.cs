/*
 * Device view model for Nasnet. It supplies three status pages and opens the configuration dialog
 * on request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.Nasnet.ViewModels;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Nasnet.ViewModels
{
    class MainViewModel : DeviceViewModel
    {
        /// <summary>
        /// This cast always succeeds because the constructor accepts only a Nasnet.
        /// </summary>
        private Nasnet nasnetDevice => (Nasnet)Device;

        public MainViewModel(Nasnet device) : base(device)
        {
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // The pages cover decode status, the stream transport of the IO strategy and the
            // device's data source, in that order.
            return new RealTimeViewModelBase[]
            {
                new NasnetStatusViewModel(nasnetDevice),
                new StreamDataTransportViewModel(nasnetDevice.IoStrategy.DataTransport),
                new DataSourceViewModel(nasnetDevice.DataSource),
            };
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                // Any exception raised while building or showing the dialog is written to Trace
                // and does not propagate.
                DialogHelper.ShowDialog(new ConfigureViewModel(nasnetDevice));
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error configuring Nasnet input", e.ToString());
            }
        }
    }
}
