/*
 * Supplies the ValeportSV device's UI with an ASCII transport page and a data source page; there
 * is no settings dialog.
 */
using System.Collections.Generic;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice.ViewModels;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.ValeportSV.ViewModels
{
    public class MainViewModel :
        DeviceViewModel
    {
        readonly ValeportSV device;

        public MainViewModel(ValeportSV device)
            : base(device)
        {
            this.device = device;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
            {
                new AsciiDataTransportViewModel(device.IoStrategy.DataTransport as AsciiDataTransport),
                new DataSourceViewModel(device.DataSource)
           };
        }

        public override void ConfigureDeviceSettings()
        {

        }
    }
}
