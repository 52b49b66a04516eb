/*
 * Supplies the device's UI view model. Its status pages show the framing transport's traffic in
 * hex and the device's data source, and it has no configurable settings.
 */
using System.Collections.Generic;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels; 
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.TrdiPd0.ViewModels
{
    public class MainViewModel : DeviceViewModel
    {
        readonly TRdiPd0 trdiDriver;

        public MainViewModel(TRdiPd0 trdiDriver) : base(trdiDriver)
        {
            this.trdiDriver = trdiDriver;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new List<RealTimeViewModelBase>
            {
                new StreamDataTransportViewModel(trdiDriver.IoStrategy.DataTransport as BinaryTRdiPd0DataTransport) { DataEncoding = DataEncoding.Hex},
                new DataSourceViewModel(trdiDriver.DataSource)
            };
        }

        #region Device Settings
        public override void ConfigureDeviceSettings() { }
        #endregion
    }
}
