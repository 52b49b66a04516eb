/*
 * Exposes a list of vehicles as a report. The constructor builds a VehiclesReportViewModel from
 * the vehicles and registers its Data collection as the only data source. The fixed title,
 * description and pack URI identify the report layout to load. Disposing the report disposes the
 * view model.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.Vehicles.Reports.ViewModels;
using System;
using System.Collections.Generic;

namespace ElleVo.Vehicles.Reports
{
    internal class VehiclesReport : INavViewReport, IDisposable
    {
        private VehiclesReportViewModel vehiclesReportVM;
        private Dictionary<string, object> dataSources;

        public VehiclesReport(IList<Vehicle> vehicles)
        {
            VehiclesReportVM = new VehiclesReportViewModel(vehicles);

            dataSources = new Dictionary<string, object>();
            // The dictionary keeps the Data collection that existed at construction time, so
            // assigning a different VehiclesReportVM later does not change this entry.
            dataSources.Add("VehiclesReportData", VehiclesReportVM.Data);
        }

        public string Title => "Vehicles Report";

        public string Description => "Project vehicles detail";

        public Uri Uri => new Uri("pack://application:,,,/ElleVo.Vehicles;component/Reports/VehiclesReport.igr");

        public Dictionary<string, object> DataSources => this.dataSources;

        /// <summary>
        /// No report parameters are supplied, and callers get null rather than an empty dictionary.
        /// </summary>
        public Dictionary<string, object> Parameters { get { return null; } }

        public ViewModelBase ViewModelBase => this.vehiclesReportVM;

        public VehiclesReportViewModel VehiclesReportVM
        {
            get
            {
                return this.vehiclesReportVM;
            }
            set
            {
                this.vehiclesReportVM = value;
            }
        }

        public void Dispose()
        {
            this.vehiclesReportVM.Dispose();
        }
    }
}
