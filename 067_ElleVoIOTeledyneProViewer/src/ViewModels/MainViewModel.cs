/*
 * Device view model for ProViewer. Its status page shows the stream transport's traffic as ASCII,
 * and device configuration opens the ProViewer4 settings dialog as a modal window kept out of the
 * taskbar.
 */
using System.Collections.Generic;
using ElleVo.IO.TeledyneProViewer.Core;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.IODevice;
using ElleVo.IO.TeledyneProViewer.ProViewerX;

namespace ElleVo.IO.TeledyneProViewer.ViewModels
{
   internal class MainViewModel : DeviceViewModel
   {
      private readonly ProViewer proViewer;

      public MainViewModel(ProViewer item) : 
         base(item)
      {
         proViewer = item;
      }

      protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
      {
         return new RealTimeViewModelBase[]
         {
            new StreamDataTransportViewModel(proViewer.IoStrategy.DataTransport)
            {
               DataEncoding = DataEncoding.Ascii
            }
         };
      }

      public override void ConfigureDeviceSettings()
      {
         try
         {
            var windowManager = IoC.Get<IWindowManager>();
            var settings = new Dictionary<string, object> { { "ShowInTaskbar", false } };
            // The cast gives null if the specialization isn't a ProViewer4. Any exception from
            // building or showing the dialog is swallowed, so the command then simply does
            // nothing.
            var configViewModel = new ConfigureProViewer4ViewModel(proViewer.ProViewerSpecialization as ProViewer4);
            windowManager.ShowDialog(configViewModel, null, settings);
         }
         catch
         {
         }
      }
      
      public override bool CanConfigureDeviceSettings
      {
         get { return base.CanConfigureDeviceSettings; }
      }
   }
}
