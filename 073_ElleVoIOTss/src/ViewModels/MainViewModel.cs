/*
 * Device view model for a Tss unit that builds its status pages and opens the settings dialog. The
 * status pages depend on the device's strategy: BMT strategies get a binary stream view and all
 * others get an ASCII view, each paired with a data source view. The configure action shows
 * ConfigureTssViewModel and saves the device only on a true dialog result.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using Strings = ElleVo.IO.Tss.LocalizedResources.Strings;
using ElleVo.IO.Tss.Models;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Tss.ViewModels
{
    public class MainViewModel : DeviceViewModel
    {
        private readonly Tss tss;

        public MainViewModel(Tss tss)
            : base(tss)
        {
            this.tss = tss;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // Checked when the pages are created, so the choice reflects the strategy in place at
            // that moment.
            if (this.tss.TssStrategy is Bmt1Strategy || this.tss.TssStrategy is Bmt2Strategy)
            {
                return new RealTimeViewModelBase[]
                {
                    new StreamDataTransportViewModel(tss.IoStrategy.DataTransport)
                        {DataEncoding = DataEncoding.Binary},
                    new DataSourceViewModel(tss.DataSource)
                };
            }
            else
            {
                return new RealTimeViewModelBase[]
                {
                    new StreamDataTransportViewModel(this.tss.IoStrategy.DataTransport as AsciiDataTransport) {DataEncoding = DataEncoding.Ascii},
                    new DataSourceViewModel(tss.DataSource)
                };
            }
        }

        public override void ConfigureDeviceSettings()
        {
            // Any exception from building the dialog, showing it or saving is caught below and
            // dropped, so the caller sees no error.
            try
            {
                var dialogVm = new ConfigureTssViewModel(tss);

                // ShowDialog returns a nullable bool; ?? false treats a null result like cancel,
                // so only an explicit true saves.
                if (DialogHelper.ShowDialog(dialogVm, settings: new Dictionary<string, object>
                {
                    {"ShowInTaskbar", false}
                }) ?? false)
                    tss.Save();
            }
            catch
            {
                // Swallow change.
            }
        }
    }
}
