/*
 * Hypermag device page: builds two status pages, the ASCII stream transport and the data source,
 * and runs the settings dialog, applying its result to the device only on OK.
 */
using System.Collections.Generic;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.Telvalor.Hypermag.Models;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Telvalor.Hypermag.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly HypermagDevice hypermagDevice;

        public MainViewModel(HypermagDevice hypermagDevice)
            : base(hypermagDevice)
        {
            this.hypermagDevice = hypermagDevice;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // The as cast hands null to the transport page when the device's transport is not an
            // AsciiDataTransport.
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(hypermagDevice.IoStrategy.DataTransport as AsciiDataTransport) {DataEncoding = DataEncoding.Ascii},
                new DataSourceViewModel(hypermagDevice.DataSource)
            };
        }

        /// <summary>
        /// The dialog edits a copy of the device's config; on OK the copy is handed to
        /// UpdateConfig, which ignores it when nothing changed.
        /// </summary>
        public override void ConfigureDeviceSettings()
        {
            var viewModel = new HypermagConfigViewModel(new HypermagConfig(hypermagDevice.Config));
            // ShowDialog gives a nullable bool; ?? false treats a null result like cancel, leaving
            // the device config as it was.
            if (DialogHelper.ShowDialog(viewModel) ?? false)
                hypermagDevice.UpdateConfig(viewModel.Config);
        }
    }
}
