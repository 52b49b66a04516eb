/*
 * Connects a RouteExport device to the device UI. Its status page shows the device's ASCII
 * transport, and configuring opens ConfigureViewModel in a modal window, saving the device only
 * when the dialog returns true.
 */
using ElleVo.Common.View;
using ElleVo.IODevice;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using System.Collections.Generic;
using System.Windows;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.RouteExport.ViewModels
{
	public class MainViewModel : DeviceViewModel
	{
		RouteExport routeExport;

		public MainViewModel(RouteExport routeExport) : base(routeExport)
		{
			this.routeExport = routeExport;
		}

		protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
		{
			// The as cast yields null if the transport is not an AsciiDataTransport.
			var models = new RealTimeViewModelBase[] { new AsciiDataTransportViewModel(routeExport.IoStrategy.DataTransport as ElleVo.IODevice.IO.AsciiDataTransport) };
			return models;
		}

		public override void ConfigureDeviceSettings()
		{
			// Any exception from building or showing the dialog is caught and ignored, which
			// leaves the device unsaved and skips Dispose.
			try
			{
				var viewModel = new ConfigureViewModel(routeExport);
				var window = new WindowView
				{
					Content = new Views.ConfigureView(),
					DataContext = viewModel,
					Title = LocalizedResources.Strings.RouteExport,
					Owner = System.Windows.Application.Current.MainWindow,
					ShowInTaskbar = true
				};
				var result = window.ShowDialog();
				if (result != null && result.Value == true)
					routeExport.Save();
				viewModel.Dispose();
			}
			catch
			{
			}
		}



	} // class MainViewModel
}
