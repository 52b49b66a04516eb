using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElleVo.Calculations.Reports.ViewModels
{
    /// <summary>
    /// Holds the report rows; Data is the collection the .igr report binds to.
    /// </summary>
    public class CalculationsReportViewModel : ViewModelBase
    {
        public CalculationsReportViewModel()
        {
            Data = new ObservableCollection<CalculationsReportData>();
        }
        /// <summary>
        /// Build the report view model on creation.
        /// </summary>
        /// <param name="calculations"></param>
        public CalculationsReportViewModel(IList<ICalculation> calculations)
        {
            Data = new ObservableCollection<CalculationsReportData>();
            // Adds exactly one CalculationsReportData holding every calculation, stamped with the
            // current local time.
            CreateReport(calculations);
        }

        /// <summary>
        /// This is the interface used in the .igr report to get the data from the VM
        /// </summary>
        public ObservableCollection<CalculationsReportData> Data { get; set; }

        #region public methods

        /// <summary>
        /// Add the given data to our report
        /// </summary>
        /// <param name="calculations"></param>
        public void CreateReport(IList<ICalculation> calculations)
        {

            CalculationsReportData data = new CalculationsReportData(calculations)
            {
                CreatedDateTime = "Report Generated at " + DateTime.Now.ToString("g"),
                ReportTitle = "Calculations Report"
            };

            this.Data.Add(data);
        }
        #endregion
    }
}
