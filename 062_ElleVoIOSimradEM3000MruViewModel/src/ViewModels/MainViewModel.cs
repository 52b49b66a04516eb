using System.Collections.Generic;
using System.Windows;
using ElleVo.Common.View;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.SimradEM3000Mru.ViewModels
{
    /// <summary>
    /// Status pages of the EM3000 MRU (the binary stream as hex, and its data source) and its
    /// settings dialog.
    /// </summary>
    class MainViewModel : DeviceViewModel
    {
        private readonly EM3000Mru mru;

        public MainViewModel(EM3000Mru mru)
            : base(mru)
        {
            this.mru = mru;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(mru.IoStrategy.DataTransport) { DataEncoding = DataEncoding.Binary },
                new DataSourceViewModel(mru.DataSource)
            };
        }

        public override void ConfigureDeviceSettings()
        {
            var dialog = (ConfigureEM3000MruDecodeViewModel)EM3000MruDecodeStrategyViewModel.Create(mru.DecodeStrategy);
            var result = new WindowView
            {
                Title = dialog.DisplayName,
                Content = new Views.ConfigureEM3000MruDecodeView(),
                DataContext = dialog,
                Owner = Application.Current.MainWindow,
                ResizeMode = ResizeMode.CanResize,
                WindowStyle = WindowStyle.SingleBorderWindow
            }.ShowDialog();

            // Only OK has written the values to the strategy; the device then saves them.
            if (result == true)
            {
                mru.Save();
            }

            dialog.Dispose();
        }
    }
}
