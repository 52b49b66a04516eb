/*
 * Provides the device's main view model and its configuration dialog. The dialog edits a new
 * CableFishConfig built from the decode strategy's current config. Ok hands the edited config to
 * the device through UpdateConfig and closes, while Cancel only closes, so the device sees no
 * change. The main view model shows the dialog through a Caliburn.Micro coroutine and supplies two
 * status pages, one for the raw transport and one for the device's data source.
 */
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Framework.Results;
using ElleVo.IO.Rov.CableFish.Models;

namespace ElleVo.IO.Rov.CableFish.ViewModels
{
	internal class ConfigureViewModel : Screen
	{
		public ConfigureViewModel(CableFishDevice device)
		{
			DisplayName = "Configure Cable Fish";
			Device = device;
			ConfigViewModel = new CableFishConfigViewModel(new CableFishConfig(Device.CableFishDecodeStrategy.Config));
		}

		public CableFishDevice Device { get; }
		public CableFishConfigViewModel ConfigViewModel { get; }

		public void Ok()
		{
			Device.UpdateConfig(ConfigViewModel.Config);
			TryClose();
		}

		public void Cancel()
		{
			TryClose();
		}
	}

  internal class MainViewModel : IODevice.ViewModels.DeviceViewModel
  {
    private readonly CableFishDevice device;
    public MainViewModel(CableFishDevice item) : base(item)
    {
      device = item;
    }

    protected override IList<Common.ViewModel.RealTimeViewModelBase> CreateStatusPageModels()
    {
      return new Common.ViewModel.RealTimeViewModelBase[]
      {
                new IODevice.IO.ViewModels.StreamDataTransportViewModel(device.IoStrategy.DataTransport)
                {
                    // Shows the transport's traffic as ASCII text.
                    DataEncoding = IODevice.IO.ViewModels.DataEncoding.Ascii
                },
                new NavViewCore.Observations.ViewModels.DataSourceExViewModel(device.DataSource),
      };
    }

    public override void ConfigureDeviceSettings()
    {
      try
      {
        using (var result = ShowConfigDialog().GetEnumerator())
        {
          Coroutine.BeginExecute(result, null, null);
        }
      }
      catch
      {
      }
    }

    private IEnumerable<IResult> ShowConfigDialog()
    {
      var viewModel = new ConfigureViewModel(device);
      // The dialog is kept off the taskbar and owned by the application's main window.
      yield return new ShowScreenResult<ConfigureViewModel>(viewModel, null, new Dictionary<string, object>
      {
        {"ShowInTaskbar", false },
        { "Owner", Application.Current.MainWindow },
      });
    }
  }
}
