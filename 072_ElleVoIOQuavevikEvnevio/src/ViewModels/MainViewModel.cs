/*
 * Builds the device's status view from two pages: one over the IO strategy's data transport and
 * one over the device's data source tree.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.QuavevikEvnevio.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly QuavevikEvnevio quavevikEvnevio;

        public MainViewModel(QuavevikEvnevio quavevikEvnevio) : base(quavevikEvnevio)
        {
            this.quavevikEvnevio = quavevikEvnevio;
        }

        /// <summary>
        /// Both pages read from the device passed to the constructor, so its IoStrategy and
        /// DataSource must already be set.
        /// </summary>
        protected override IList<RealTimeViewModelBase> CreateStatusPageModels() =>

            new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(quavevikEvnevio.IoStrategy.DataTransport),
                new DataSourceViewModel(quavevikEvnevio.DataSource)
            };
    }
}
