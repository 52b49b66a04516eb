#region Using Directives

using System.Collections.Generic;
using System.Windows;

using ElleVo.Common.View;
using ElleVo.Common.ViewModel;

using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.IODevice.IO.ViewModels;

using ElleVo.NavViewCore.Observations.ViewModels;

#endregion

namespace ElleVo.IO.PSS1.ViewModels
{
    #region MainViewModel


    public class MainViewModel : DeviceViewModel
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="MainViewModel"/> class.</summary>
        public MainViewModel(PSS1 pss1)
            : base(pss1)
        {
            this.pss1 = pss1;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Only the transport and the root data source get pages; child data sources appear through
        /// the root page.
        /// </summary>
        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // Don't forget to add a status page if you add more child data sources
            List<RealTimeViewModelBase> models = new List<RealTimeViewModelBase>()
                                                     {
                                                         new AsciiDataTransportViewModel(pss1.IoStrategy.DataTransport as AsciiDataTransport),
                                                         new DataSourceViewModel(pss1.DataSource),
                                                     };

            return models;
        }


        /// <summary>
        ///    Allow user to configure the device.
        /// </summary>
        public override void ConfigureDeviceSettings()
        {
            ConfigureViewModel vm = new ConfigureViewModel(pss1);

            Window window = new WindowView()
            {
                Title = "Configure Digiquartz",
                Content = new Views.ConfigureView(),
                DataContext = vm,
                Owner = Application.Current.MainWindow,
                WindowStyle = WindowStyle.SingleBorderWindow
            };

            // ShowDialog blocks until the window closes, so the view model is disposed only after
            // the dialog ends.
            window.ShowDialog();
            
            // The View.ViewModel property is not set when a ViewModel is assigned to the 
            // DataContext property. We still want to dispose ViewModel, yes?
            vm.Dispose();

        }
        #endregion

        private PSS1 pss1;


    }
    #endregion
}
