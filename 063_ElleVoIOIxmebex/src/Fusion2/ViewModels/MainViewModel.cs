/*
 * Device view model of a Fusion 2 client. It shows two status pages, the raw JSON stream as ASCII
 * and the client's data source tree, and opens a settings dialog. The dialog edits the client's
 * fusion system through a SystemViewModel.
 */
using System.Collections.Generic;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.Ixmebex.Fusion2.Models;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Ixmebex.Fusion2.ViewModels
{
    /// <summary>
    /// Device page of the Fusion 2 client: the JSON stream and the data sources; the settings
    /// dialog edits the vehicles and solutions on the device.
    /// </summary>
    internal class MainViewModel : DeviceViewModel
    {
        private readonly Fusion2Client fusion2Client;

        public MainViewModel(Fusion2Client fusion2Client)
            : base(fusion2Client)
        {
            this.fusion2Client = fusion2Client;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(fusion2Client.IoStrategy.DataTransport) {DataEncoding = DataEncoding.Ascii},
                new DataSourceViewModel(fusion2Client.DataSource)
            };
        }

        public override void ConfigureDeviceSettings()
        {
            var dialogVm = new SystemViewModel(fusion2Client.FusionSystem);

            // A null dialog result counts as false, so the client is saved only when the dialog
            // returns true.
            if (DialogHelper.ShowDialog(dialogVm, settings: new Dictionary<string, object>
            {
                {"ShowInTaskbar", false}
            }) ?? false)
                fusion2Client.Save();
        }
    }
}
