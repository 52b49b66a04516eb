/*
 * Octans device view model that supplies two status pages, one for the ASCII data transport and
 * one for the data source. It also opens a modal configuration window, and an OK result from that
 * window saves the device.
 */
using System.Collections.Generic;
using System.Windows;
using ElleVo.Common.View;
using ElleVo.Common.ViewModel;
using ElleVo.IO.IxseaOctans.Views;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.IxseaOctans.ViewModels
{
    public class MainViewModel : DeviceViewModel
    {
        private IxseaOctans ixseaOctans;

        public MainViewModel(IxseaOctans ixseaOctans)
            : base(ixseaOctans)
        {
            this.ixseaOctans = ixseaOctans;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // The transport is cast with as, so a transport of any other type reaches
            // AsciiDataTransportViewModel as null.
            return new RealTimeViewModelBase[]
           {
               new AsciiDataTransportViewModel(ixseaOctans.IoStrategy.DataTransport as IODevice.IO.AsciiDataTransport),
               new DataSourceViewModel(ixseaOctans.DataSource)
           };
        }

        public override void ConfigureDeviceSettings()
        {
            var vm = new ConfigureIxseaOctansViewModel(ixseaOctans);

            var win = new WindowView
            {
                Title = "Configure Ixsea OCTANS",
                Content = new ConfigureIxseaOctansView(),
                DataContext = vm,
                Owner = Application.Current.MainWindow,
                ResizeMode = ResizeMode.CanResize,
                WindowStyle = WindowStyle.SingleBorderWindow
            };

            // Only an explicit true from ShowDialog triggers ixseaOctans.Save. The view model is
            // disposed either way.
            var result = win.ShowDialog();
            if (result.HasValue && result.Value)
                ixseaOctans.Save();
            vm.Dispose();
        }
    }
}
