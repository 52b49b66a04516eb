/*
 * Builds the data behind the vehicles report. The view model holds an observable collection of
 * report entries. Each CreateReport call appends one VehiclesReportData, which stamps a title and
 * a generation time and wraps every vehicle in a VehicleReportData row.
 */
using ElleVo.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElleVo.Vehicles.Reports.ViewModels
{
    public class VehiclesReportViewModel : ViewModelBase
    {
        public VehiclesReportViewModel()
        {
            Data = new ObservableCollection<VehiclesReportData>();
        }

        /// <summary>
        /// Because this constructor calls CreateReport, a view model made from a vehicle list
        /// starts with exactly one report entry, while the parameterless constructor starts empty.
        /// </summary>
        public VehiclesReportViewModel(IList<Vehicle> vehicles)
        {
            Data = new ObservableCollection<VehiclesReportData>();
            CreateReport(vehicles);
        }

        public ObservableCollection<VehiclesReportData> Data { get; set; }


        public void CreateReport(IList<Vehicle> vehicles)
        {
            // The "g" format gives the general short date and short time in the current culture,
            // so the text depends on the machine's locale.
            VehiclesReportData data = new VehiclesReportData(vehicles)
            {
                CreatedDateTime = string.Format("Report Generated at {0}", DateTime.Now.ToString("g")),
                ReportTitle = "Vehicles Report"
            };

            this.Data.Add(data);
        }
    }

    public class VehiclesReportData
    {
        public VehiclesReportData(IList<Vehicle> vehicles)
        {
            VehicleReportDataList = new Collection<VehicleReportData>();

            // An empty list gives an empty row collection, and a null list makes the foreach
            // throw.
            foreach (Vehicle vehicle in vehicles)
            {
                var data = new VehicleReportData(vehicle);

                if (data != null)
                {
                    VehicleReportDataList.Add(data);
                }
            }
        }

        public string ReportTitle { get; set; }
        public string CreatedDateTime { get; set; }

        /// <summary>
        /// Gets or sets the vehicle report data.
        /// </summary>
        /// <value>The vehicle report data.</value>
        public Collection<VehicleReportData> VehicleReportDataList { get; set; }
    }
}
