/*
 * Device view model for the Nereus device. It supplies two status pages, one for the IO data
 * transport and one for the device's data source, and it opens the configure dialog through a
 * coroutine when device settings are requested.
 */
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Framework.Results;
using ElleVo.IODevice.ViewModels;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Rov.Nereus.ViewModels
{
  internal class MainViewModel : DeviceViewModel
  {
    private readonly NereusDevice device;

    public MainViewModel(NereusDevice item)
      : base(item)
    {
      device = item;
    }

    protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
    {
      return new RealTimeViewModelBase[]
      {
        new StreamDataTransportViewModel(device.IoStrategy.DataTransport)
        {
          // Shows the raw stream as ASCII text, which matches the newline-delimited ASCII
          // transport the device is built with.
          DataEncoding = DataEncoding.Ascii
        },
        new DataSourceExViewModel(device.DataSource),
      };
    }

    public override void ConfigureDeviceSettings()
    {
      try
      {
        using (var enumerator = ShowConfigDialog().GetEnumerator())
        {
          Coroutine.BeginExecute(enumerator);
        }
      }
      catch
      {
      }
    }

    private IEnumerable<IResult> ShowConfigDialog()
    {
      var vm = new ConfigureViewModel(device);
      // The dialog is kept out of the taskbar and is owned by the application's main window.
      yield return new ShowScreenResult<ConfigureViewModel>(vm, settings: new Dictionary<string, object>
      {
        {"ShowInTaskbar", false},
        {"Owner", Application.Current.MainWindow},
      });
    }
  }
}
