/*
 * View model for the Lodestar device; its status pages show the ASCII transport of the IO strategy
 * and then the device's data source tree.
 */
namespace ElleVo.IO.LodestarInput.ViewModels
{
    using Common.ViewModel;
    using IODevice.ViewModels;
    using System.Collections.Generic;

    public class MainViewModel : DeviceViewModel
    {
        private LodestarInput lodestarInput;

        public MainViewModel(LodestarInput lodestarInput) : base(lodestarInput)
        {
            this.lodestarInput = lodestarInput;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // The transport is cast with as to the AsciiDataTransport type that the device's
            // IoStrategy creates.
            return new List<RealTimeViewModelBase>
            {
                new IODevice.IO.ViewModels.AsciiDataTransportViewModel(lodestarInput.IoStrategy.DataTransport as IODevice.IO.AsciiDataTransport),
                new NavViewCore.Observations.ViewModels.DataSourceViewModel(lodestarInput.DataSource)
            };
        }
    }
}
