/*
 * Device view model for a USBL. It builds the status pages and opens the configuration wizard. The
 * status list always starts with a data transport view and a data source view. It then adds one
 * page for each decode strategy the device has, in a fixed order. Configuring shows a modal wizard
 * window owned by the main window, and the device is saved only when the dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ElleVo.Common;
using ElleVo.Common.View;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice.ViewModels;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IO.Usbl.Views;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Framework.ViewModels;
using System.Windows;

namespace ElleVo.IO.Usbl.ViewModels
{
    public class MainViewModel : DeviceViewModel
    {
        private readonly Usbl usbl;

        public MainViewModel(Usbl usbl) :
            base(usbl)
        {
            this.usbl = usbl;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // These two pages come first and are present for every device, whatever decode
            // strategies are set.
            var pages = new List<RealTimeViewModelBase>
                            {
                                new StreamDataTransportViewModel(usbl.IoStrategy.DataTransport),
                                new DataSourceViewModel(usbl.DataSource)
                            };

            // A null strategy adds no page. Several strategies can be set together, and each one
            // adds its own page in the order checked below.
            if (usbl.NautronixAsciiDecodeStrategy != null)
            {
                pages.Add(new NautronixStatusViewModel(usbl.NautronixAsciiDecodeStrategy));
            }

            if (usbl.PsonUsblDecodeStrategy != null)
            {
                pages.Add(new PsonUsblStatusViewModel(usbl.PsonUsblDecodeStrategy));
            }

            if (usbl.PsimSsbDecodeStrategy != null)
            {
                // Four formats share UsblStatusViewModel and differ only by the text passed as the
                // first argument.
                pages.Add(new UsblStatusViewModel("PSIMSSB", usbl.PsimSsbDecodeStrategy));
            }

            if (usbl.GapsPtsaDecodeStrategy != null)
            {
                pages.Add(new UsblStatusViewModel("GAPS PTSA", usbl.GapsPtsaDecodeStrategy));
            }

            if (usbl.Hpr400DecodeStrategy != null)
            {
                pages.Add(new UsblStatusViewModel("HPR 400", usbl.Hpr400DecodeStrategy));
            }

            if (usbl.LinkQuestTp2DecodeStrategy != null)
            {
                pages.Add(new UsblStatusViewModel("LinqQuest TP2", usbl.LinkQuestTp2DecodeStrategy));
            }

            if (usbl.LinkQuestLqfDecodeStrategy != null)
            {
                pages.Add(new UsblStatusViewModel("LinqQuest LQF", usbl.LinkQuestLqfDecodeStrategy));
            }

            if (usbl.MhiRovDecodeStrategy != null)
            {
                pages.Add(new MhiRovStatusViewModel(usbl.MhiRovDecodeStrategy));
            }

            return pages;
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                // The wizard gets the same device instance, so its page saves act on the device
                // this view model shows.
                var vm = new ConfigWizardViewModel(usbl);
                var wizard = new WindowView {
                    Title = "Configure USBL", 
                    Content = new ConfigWizardView(), 
                    DataContext = vm, 
                    Owner = Application.Current.MainWindow, 
                    ResizeMode = ResizeMode.CanResize, 
                    WindowStyle = WindowStyle.SingleBorderWindow
                };

                // ShowDialog blocks until the window closes and returns a nullable bool. A null or
                // false result skips the device save.
                var dialogResult = wizard.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value)
                    usbl.Save();

                // Disposal follows the dialog closing, whether or not the save ran.
                vm.Dispose();
            }
            catch(Exception ex)
            {
                // Any failure, including one thrown while the window is built, is traced and shown
                // to the user. The caller gets no error and no dialog result.
                Trace.WriteLine($"Failed to configure USBL device: {ex.Message}");
                MessageBox.Show($"Failed to configure USBL device: {ex.Message}", "Configure USBL",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
