/*
 * View model for the device's main page: it supplies two status pages, one for the raw data
 * transport and one for the device's data source tree, and opens the configuration dialog on
 * request.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

using Caliburn.Micro;

using CommonViewModels = ElleVo.Common.ViewModel;
using DeviceViewModels = ElleVo.IODevice.ViewModels;

using IOViewModels = ElleVo.IODevice.IO.ViewModels;

using Framework = ElleVo.Framework;

namespace ElleVo.IO.PipelayInput.ViewModels
{
    class MainViewModel : DeviceViewModels.DeviceViewModel
    {
        private PipelayInput pipelayInput;

        public MainViewModel(PipelayInput pipelayInput): base(pipelayInput)
        {
            this.pipelayInput = pipelayInput;
        }

        protected override IList<CommonViewModels.RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new CommonViewModels.RealTimeViewModelBase[]
                   {
                       new IOViewModels.StreamDataTransportViewModel(pipelayInput.IoStrategy.DataTransport),
                       new NavViewCore.Observations.ViewModels.DataSourceViewModel(pipelayInput.DataSource)
                   };
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                var viewModel = new ConfigurePipelayInputViewModel(pipelayInput);
               
                // Changes are saved only when the dialog returns true; a false or null result
                // leaves the device config as it was.
                if (Framework.DialogHelper.ShowDialog(viewModel).GetValueOrDefault())
                {
                    viewModel.SaveChanges();
                }
            }
            catch (Exception e)
            {
                // Any failure while building, showing or saving the dialog is written to trace
                // output and not rethrown to the caller.
                System.Diagnostics.Trace.WriteLine("Error configuring pipelay input", e.ToString());
            }
        }
    }
}
