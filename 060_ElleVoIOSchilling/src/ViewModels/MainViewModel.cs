/*
 * Device page model of the Schilling UHD. It supplies two status pages and opens the AutoTrack
 * dialog when the device settings are configured. It keeps the guidance services only to pass them
 * on to that dialog.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Guidance.Models;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Schilling.ViewModels
{
    /// <summary>
    /// Device page of the Schilling UHD: the line stream and the decoded data sources; the
    /// settings open the AutoTrack configuration.
    /// </summary>
    public class MainViewModel : DeviceViewModel
    {
        private readonly SchillingUhd device;
        private readonly IEnumerable<IGuidanceServiceEx> guidanceServices;

        public MainViewModel(SchillingUhd device, IEnumerable<IGuidanceServiceEx> guidanceServices) : base(device)
        {
            this.device = device;
            this.guidanceServices = guidanceServices;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // Page order: first the raw port stream shown as ASCII text, then the decoded data
            // source.
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(device.IoStrategy.DataTransport) { DataEncoding = DataEncoding.Ascii },
                new DataSourceViewModel(device.DataSource)
            };
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                // A new dialog model is built each time, so it starts from the device's current
                // AutoTrack config.
                var viewModel = new ConfigureAutoTrackViewModel(device, guidanceServices);
                // The dialog is shown modally; the dialog model itself applies or drops the
                // changes.
                IoC.Get<IWindowManager>().ShowDialog(viewModel, null, null);
            }
            catch (Exception)
            {
            }
        }
    }
}
