/*
 * Main view model for the PSONALL device. It supplies two status pages, the ASCII transport and
 * the data source, and opens a modal configuration dialog. The device's Save is called only when
 * that dialog returns true.
 */
using ElleVo.Common.View;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Common.ViewModel;
using System.Collections.Generic;

namespace ElleVo.IO.IxmebexPSONALL.ViewModels
{
  /// <summary>
  /// MainViewModel
  /// </summary>
  public class MainViewModel : DeviceViewModel
  {
    private IxmebexPSONALL psonAll;
    #region ctor
    /// <summary>
    /// ctor
    /// </summary>
    public MainViewModel(IxmebexPSONALL ixmebexPSONALL) :
      base(ixmebexPSONALL)
    {
      this.psonAll = ixmebexPSONALL;
    }
    #endregion

    /// <summary>
    /// Create the page models for the TabItems
    /// </summary>
    /// <returns></returns>
    protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
    {
      // The as cast yields null when the device's transport is not an AsciiDataTransport, and that
      // null is passed on to the page.
      return new List<RealTimeViewModelBase>()
      {
        new AsciiDataTransportViewModel(psonAll.IoStrategy.DataTransport as ElleVo.IODevice.IO.AsciiDataTransport),
        new DataSourceViewModel(psonAll.DataSource)
      };
    }

    /// <summary>
    /// Call up the config dialog
    /// </summary>
    public override void ConfigureDeviceSettings()
    {
      var window = new WindowView();
      window.Title = "Configure PSONALL";
      window.Content = new Views.ConfigurePsonAllView();
      var configVm = new ConfigurePsonAllViewModel(psonAll);
      window.DataContext = configVm;
      window.Owner = System.Windows.Application.Current.MainWindow;
      window.ResizeMode = System.Windows.ResizeMode.CanResize;
      window.WindowStyle = System.Windows.WindowStyle.SingleBorderWindow;

      // ShowDialog blocks until the window closes. Cancelling leaves the decode strategy
      // untouched, because only OnOk calls the child Save.
      var r = window.ShowDialog();
      if (r.HasValue && r.Value)
      {
        psonAll.Save();
      }
      // The dialog view model is disposed whether the dialog was accepted or cancelled.
      configVm.Dispose();
    }
  }
}
