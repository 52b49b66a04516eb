/*
 * Wraps a list of devices as a navigable report. The constructor builds a DevicesReportViewModel
 * from the devices and publishes its Data under the key "DevicesReportData" in the data-source
 * dictionary, which the report layout at Uri binds to. ViewModelBase and DevicesReportVM both
 * expose the same view model, and Dispose passes disposal on to it.
 */
using System;
using System.Collections.Generic;

using ElleVo.IODevice;
using ElleVo.Common.Interfaces;
using ElleVo.Devices.Reports.ViewModels;
using ElleVo.Common.ViewModel;

namespace ElleVo.Devices.Reports
{
    class DevicesReport : INavViewReport, IDisposable
    {
        private DevicesReportViewModel devicesReportVM;
        /// <summary>
        /// Filled once in the constructor with the view model's Data at that moment; assigning
        /// DevicesReportVM later leaves this entry as it was.
        /// </summary>
        private Dictionary<string, object> dataSources;
        public DevicesReport(IEnumerable<Device> devices)
        {
            DevicesReportVM = new DevicesReportViewModel(devices);
            dataSources = new Dictionary<string, object>();
            dataSources.Add("DevicesReportData", DevicesReportVM.Data);
        }
        
        public string Title
        {
            get { return "Devices Report"; }
        }

        public string Description
        {
            get { return "Project devices detail"; }
        }

        public Uri Uri
        {
            get
            {
                return new Uri(@"pack://application:,,,/ElleVo.Devices;component/Reports/DevicesReport.igr");
            }
        }

        public Dictionary<string, object> DataSources
        {
            get { return dataSources; }
        }

        public Dictionary<string, object> Parameters
        {
            // The report takes no parameters, so callers get null here rather than an empty
            // dictionary.
            get { return null; }
        }

        public ViewModelBase ViewModelBase
        {
            get { return devicesReportVM; }
        }

        public DevicesReportViewModel DevicesReportVM
        {
            get
            {
                return devicesReportVM;
            }
            set
            {
                devicesReportVM = value;
            }
        }

        /// <summary>
        /// Disposes whichever view model was last assigned through DevicesReportVM.
        /// </summary>
        public void Dispose()
        {
            devicesReportVM.Dispose();
        }
    }
}
