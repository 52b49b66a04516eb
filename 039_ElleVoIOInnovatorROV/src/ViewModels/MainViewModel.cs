/*
 * Provides the Innovator ROV device's user interface: status pages for the ASCII transport and the
 * data source, and a modal settings dialog.
 */
using System.Collections.Generic;
using System.Windows;
using ElleVo.Common.View;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice.ViewModels;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IO.InnovatorROV.Views;

namespace ElleVo.IO.InnovatorROV.ViewModels
{
  /// <summary>
  /// ViewModel for the InnovatorROV device 
  /// </summary>
  public class MainViewModel : DeviceViewModel
  {
    public MainViewModel(InnovatorROV innovatorROV)
      : base(innovatorROV) => this.innovatorROV = innovatorROV;
    
    /// <summary>
    /// The transport is cast with 'as', so the first page gets null if the IO strategy uses another
    /// transport type.
    /// </summary>
    protected override IList<RealTimeViewModelBase> CreateStatusPageModels() =>
      new RealTimeViewModelBase[]
      {
        new AsciiDataTransportViewModel(innovatorROV.IoStrategy.DataTransport as AsciiDataTransport),
        new DataSourceViewModel(innovatorROV.DataSource)
      };

    public override void ConfigureDeviceSettings()
    {
      var innovatorDecodeStrategyViewModel = new InnovatorDecodeStrategyViewModel(innovatorROV.InnovatorROVDecodeStrategy);
      {
        var window = new WindowView
        {
          Title = "Configure Innovator ROV",
          Content = new InnovatorDecodeStrategyView(),
          DataContext = innovatorDecodeStrategyViewModel,
          Owner = Application.Current.MainWindow,
          ResizeMode = ResizeMode.CanResize,
          WindowStyle = WindowStyle.SingleBorderWindow
        };

        // Only an explicit true result saves the device; false or null leaves it unsaved. The
        // strategy itself is changed only if OK ran Save.
        var dialogResult = window.ShowDialog();
        if (dialogResult != null && dialogResult.Value) innovatorROV.Save();
      }

      // Disposed after the dialog closes, whatever its result.
      innovatorDecodeStrategyViewModel.Dispose();
    }

    public override bool CanConfigureDeviceSettings => true;

    private readonly InnovatorROV innovatorROV;
  }
}
