/*
 * Device page model. Its status pages depend on the sentence type: a hex byte view for the
 * MiniPos3 binary transport, otherwise an ASCII line view, each paired with a data source page.
 * ConfigureDeviceSettings shows ConfigureViewModel modally, hidden from the taskbar, and saves the
 * device only when the dialog returns true.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.IO.CdlGyro.Models;
using ElleVo.IO.CdlGyro.LocalizedResources;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IO.CdlGyro.DataSentences;
using static ElleVo.IO.CdlGyro.DataSentences.CdlGyroDataSentence;

namespace ElleVo.IO.CdlGyro.ViewModels
{
    public class MainViewModel : DeviceViewModel
    {
        private readonly CdlGyro cdlGyro;

        public MainViewModel(CdlGyro cdlGyro) : base(cdlGyro)
        {
            this.cdlGyro = cdlGyro;
        }

        /// <inheritdoc />
        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // Different kind of transports have different view models.
            if (this.cdlGyro.CdlGyroDataSentenceStrategy.SentenceType == CdlSentenceType.MiniPos3)
            {
                // The as-casts match CreateTransport's choice for the same SentenceType. A
                // transport of the other kind would be passed on as null.
                return new RealTimeViewModelBase[]
                {
                    new StreamDataTransportViewModel(cdlGyro.IoStrategy.DataTransport as MiniPos3BinaryDataTransport) { DataEncoding = DataEncoding.Hex },
                    new DataSourceExViewModel(cdlGyro.DataSource)
                };
            }
            else
            {
                return new RealTimeViewModelBase[]
                {
                    new AsciiDataTransportViewModel(cdlGyro.IoStrategy.DataTransport as AsciiDataTransport),
                    new DataSourceExViewModel(cdlGyro.DataSource)
                };
            }
        }

        /// <inheritdoc />
        public override void ConfigureDeviceSettings()
        {
            // Any exception from building the dialog, showing it or saving is discarded without
            // logging.
            try
            {
                var viewModel = new ConfigureViewModel(cdlGyro);

                var settings = new Dictionary<string, object> { { "ShowInTaskbar", false } };

                // Only true, set by OK, saves; false or null leaves the stored device state as it
                // was.
                if (DialogHelper.ShowDialog(viewModel, null, settings) == true)
                {
                    cdlGyro.Save();
                }
            }
            catch
            {

            }
        }
    }
}
