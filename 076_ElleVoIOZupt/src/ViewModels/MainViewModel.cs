/*
 * Device view model for the Zupt device. Its status pages show the IO transport's traffic as ASCII
 * text, along with the device data source, and its settings command opens the configuration dialog
 * through a coroutine.
 */
using System.Collections.Generic;
using System.Windows;

using Caliburn.Micro;

using ElleVo.Common.ViewModel;
using ElleVo.Framework.Results;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Zupt.ViewModels;

class MainViewModel : DeviceViewModel
{
    private readonly ZuptDevice device;

    public MainViewModel(ZuptDevice item) : base(item)
    {
        device = item;
    }

    protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
    {
        return new RealTimeViewModelBase[]
        {
            new StreamDataTransportViewModel(device.IoStrategy.DataTransport)
                { DataEncoding = DataEncoding.Ascii },
            new DataSourceExViewModel(device.DataSource),
        };
    }

    public override void ConfigureDeviceSettings()
    {
        try
        {
            // Any exception raised while starting the dialog coroutine is swallowed, so the
            // settings command never throws to its caller.
            using (var enumerator = ShowConfigDialog().GetEnumerator())
            {
                Coroutine.BeginExecute(enumerator);
            }
        }
        catch
        {
            // ignored
        }
    }
    
    private IEnumerable<IResult> ShowConfigDialog()
    {
        var vm = new ConfigureViewModel(device);
        // The dialog is kept out of the taskbar and owned by the application's main window.
        yield return new ShowScreenResult<ConfigureViewModel>(vm,
            settings: new Dictionary<string, object>
            {
                { "ShowInTaskbar", false },
                { "Owner", Application.Current.MainWindow }
            });
    }
}
