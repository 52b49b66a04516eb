/*
 * Device page for the INS. It builds three status panels — the IoStrategy ASCII transport, the
 * IxSeaAuvStrategy stream shown as unsigned 8-bit values, and the data source — and opens the
 * configuration dialog on request.
 */
using System.Collections.Generic;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    public class MainViewModel : DeviceViewModel
    {
        private readonly IxBlueIns ixBlueIns;

        public MainViewModel(IxBlueIns ixBlueIns)
            : base(ixBlueIns)
        {
            this.ixBlueIns = ixBlueIns;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels() 
        {
            return new RealTimeViewModelBase[]
                   {
                       new AsciiDataTransportViewModel(ixBlueIns.IoStrategy.DataTransport as AsciiDataTransport),
                       new StreamDataTransportViewModel(ixBlueIns.IxSeaAuvStrategy.DataTransport) {DataEncoding = DataEncoding.UInt8},
                       new DataSourceViewModel(ixBlueIns.DataSource),
                   };
        }

        public override void ConfigureDeviceSettings()
        {
            // With no device there is nothing to configure, so no dialog is shown.
            if (ixBlueIns is null)
            {
                return;
            }

            DialogHelper.ShowDialog(new ConfigureIxBlueInsViewModel(ixBlueIns));
        }
    }
}
