/*
 * Builds status pages that match the active message strategy, and runs the settings dialog, saving
 * the device only when the dialog is confirmed.
 */
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IO.Hydrins.StdBin;
using ElleVo.NavViewCore.Observations.ViewModels;
using Caliburn.Micro;
using System.Collections.Generic;
using ElleVo.IODevice.ViewModels;
using ElleVo.IO.Hydrins.Models;

namespace ElleVo.IO.Hydrins.ViewModels
{
  public class MainViewModel : DeviceViewModel
  {
    private Hydrins hydrins;

    public MainViewModel(Hydrins item)
        : base(item)
    {
      hydrins = item;
    }

    /// <summary>
    /// StdBin is checked before TmsCcvImbat, matching the transport precedence in Hydrins, and the
    /// binary pages show raw bytes. Each as-cast yields null if the current transport is of another
    /// type.
    /// </summary>
    protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
    {
      if (hydrins.StdBinStrategy != null)
      {
        return new RealTimeViewModelBase[]
          {
            new StreamDataTransportViewModel(hydrins.IoStrategy.DataTransport as StdBinOutputDataTransport) { DataEncoding = DataEncoding.Binary },
            new DataSourceExViewModel(hydrins.DataSource)
          };
      }
      else if (hydrins.TmsCcvImbatStrategy != null)
      {
        return new RealTimeViewModelBase[]
          {
            new StreamDataTransportViewModel(hydrins.IoStrategy.DataTransport as TmsCcvImbatDataTransport) { DataEncoding = DataEncoding.Binary },
            new DataSourceExViewModel(hydrins.DataSource)
          };
      }

      return new RealTimeViewModelBase[]
          {
            new StreamDataTransportViewModel(hydrins.IoStrategy.DataTransport as AsciiDataTransport),
            new DataSourceViewModel(hydrins.DataSource)
          };
    }

    public override void ConfigureDeviceSettings()
    {
		try {
			var settingsModel = new ConfigureHydrinsViewModel(hydrins);
			bool? result = DialogHelper.ShowDialog(settingsModel, null, new Dictionary<string, object> { { "ShowInTaskbar", false } });

			// A null or false result means the dialog was cancelled, so nothing is saved. An
			// exception from building, showing or saving is shown in an error message box.
			if (result ?? false)
			{
				hydrins.Save();
			}
		}
		catch (System.Exception ex)
		{
			MessageBox.Show(ex.Message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
		}
    }
  }
}
