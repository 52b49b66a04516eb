/*
 * Shows the S7K transport's traffic in hexadecimal on the status page. The configure command edits
 * a copy of the device's Config in a modal dialog owned by the main window, then hands the result
 * to the device.
 */
using System.Collections.Generic;
using System.Windows;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.S7K.Models;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using DataEncoding = ElleVo.IODevice.IO.ViewModels.DataEncoding;

namespace ElleVo.IO.S7K.ViewModels;

internal class MainViewModel : DeviceViewModel
{
    private readonly S7KDevice device;

    public MainViewModel(S7KDevice item)
        : base(item)
    {
        device = item;
    }

    protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
    {
        var statusPageModels = new RealTimeViewModelBase[]
        {
            new StreamDataTransportViewModel(device.IoStrategy.DataTransport) { DataEncoding = DataEncoding.Hexadecimal }
        };

        return statusPageModels;
    }

    public override void ConfigureDeviceSettings()
    {
        // Errors from showing the dialog or reloading the device are swallowed, so the command
        // never throws.
        try
        {
            // Because the dialog edits a copy, a cancelled dialog leaves device.Config unchanged.
            var config = new Config(device.Config);
            var configureVM = new ConfigureViewModel(config);
            var result = DialogHelper.ShowDialog(configureVM, null,
                new Dictionary<string, object>
                {
                    { "SizeToContent", SizeToContent.WidthAndHeight },
                    { "Owner", Application.Current.MainWindow },
                    { "ShowInTaskbar", false }
                });
            // != compares references, so it is true for the copy. UpdateConfig then uses
            // Config.Equals to skip the reload when neither flag changed.
            if (result == true && config != device.Config)
            {
                device.UpdateConfig(config);
            }
        }
        catch
        {
        }
    }

    public override bool CanConfigureDeviceSettings => base.CanConfigureDeviceSettings;
}
