using System.Collections.Generic;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.NmeaOutput.ViewModels
{
    /// <summary>
    /// Device page of the NMEA output: the sentences written to the link and the device's data
    /// source.
    /// </summary>
    class MainViewModel : DeviceViewModel
    {
        private readonly NmeaOutput nmeaOutput;

        public MainViewModel(NmeaOutput nmeaOutput) : base(nmeaOutput)
        {
            this.nmeaOutput = nmeaOutput;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(nmeaOutput.IoStrategy.DataTransport) { DataEncoding = DataEncoding.Ascii },
                new DataSourceViewModel(nmeaOutput.DataSource)
            };
        }
    }
}
