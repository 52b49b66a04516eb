/*
 * Provides the total station's device view model. It builds the status pages from the station's
 * serial data transport and data source. It also opens a modal configuration window and saves the
 * station only when that window is confirmed.
 */
using System.Collections.Generic;
using System.Windows;
using ElleVo.Common.Extensions;
using ElleVo.Common.View;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.TotalStation.ViewModels;
using ElleVo.IO.TotalStation.Views;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.TotalStation
{
  /// <summary>
  /// Main View Model for Total Station device
  /// </summary>
  public class MainViewModel : IODevice.ViewModels.DeviceViewModel
  {
    private TotalStation totalStation;

    public MainViewModel(TotalStation totalStation) : base(totalStation)
    {
      this.totalStation = totalStation;
    }
    protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
    {
      // The `as` cast gives null if the transport is not an AsciiDataTransport; the TotalStation
      // constructor creates one.
      return new RealTimeViewModelBase[]
        {
          new StreamDataTransportViewModel(totalStation.IoStrategy.DataTransport as AsciiDataTransport)
            {DataEncoding = DataEncoding.UTF8}, new DataSourceViewModel(totalStation.DataSource)
        };
    }
    public override void ConfigureDeviceSettings()
    {
      var dialog = new ConfigureTotalStationViewModel(totalStation);
      var result = new WindowView
      {
        Title = "Configure Total Station",
        Content = new ConfigureTotalStationView(),
        DataContext = dialog,
        Owner = Application.Current.MainWindow,
        ResizeMode = ResizeMode.CanResize,
        WindowStyle = WindowStyle.SingleBorderWindow
      }.ShowDialog();

      // ShowDialog returns a nullable bool, and only an explicit true saves; cancel or close
      // (false or null) leaves the station unsaved.
      if (result != null && result.Value == true) totalStation.Save();

      // The dialog view model is disposed after the window closes, whatever the result.
      dialog.Dispose();
    }
  }
}
