/*
 * Device view model for the GNSS device that takes its status pages from the device and opens the
 * configuration dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IODevice.ViewModels;


namespace ElleVo.IO.Gnss.ViewModels {
	internal class MainViewModel : DeviceViewModel {
		public MainViewModel(Gnss gnss) : base(gnss) {
			this.gnss = gnss;
		}

		protected override IList<RealTimeViewModelBase> CreateStatusPageModels() {
			// A null list from the device becomes an empty one.
			return this.gnss.CreateStatusPageViewModels() ?? new List<RealTimeViewModelBase>();
		}

		public override void ConfigureDeviceSettings() {
			try {
				ConfigureViewModel vm = new ConfigureViewModel(this.gnss);
				bool? dialogResult = DialogHelper.ShowDialog(vm, null, new Dictionary<string, object>
				{
					{
						"WindowStyle",
						System.Windows.WindowStyle.SingleBorderWindow
					},
					{
						"ShowInTaskbar",
						false
					}
				});
				// Save runs only for a true result; false or null, such as a closed window, skips
				// it.
				if (dialogResult != null && dialogResult.GetValueOrDefault()) {
					this.gnss.Save();
				}
			} catch (Exception ex) {
				string error = "Failed to configure " + typeof(Gnss).Name + ": " + ex.Message;
				MessageBox.Show(error, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				Trace.WriteLine(error);
			}
		}

		private Gnss gnss;
	}
}
