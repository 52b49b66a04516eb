/*
 * Turns a list of calculations into a report. The constructor builds a CalculationsReportViewModel
 * from the calculations and registers its Data collection under the name the report extension
 * resolves. Uri points the viewer at the report layout, which is embedded as a resource. The same
 * view model is exposed through both CalculationsReportVM and ViewModelBase, and Dispose passes
 * disposal on to it.
 */
using ElleVo.Calculations.Models;
using ElleVo.Calculations.Reports.ViewModels;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Interfaces;
using System.Collections.Generic;
using System;

namespace ElleVo.Calculations.Reports
{
    class CalculationsReport : INavViewReport, IDisposable
    {
        CalculationsReportViewModel calculationsReportVM;
        Dictionary<string, object> dataSources;

        public CalculationsReport(IList<ICalculation> calculations)
        {
            // Assigned through the property, which only stores the field, so the next lines can
            // read calculationsReportVM.Data directly.
            CalculationsReportVM = new CalculationsReportViewModel(calculations);

            dataSources = new Dictionary<string, object>();

            //This is what reportExtension is looking for when it resolves the data sources.
            dataSources.Add("CalculationsReportData", calculationsReportVM.Data);
        }

        #region IReport

        public string Title { get { return "Calculations Report"; } }

        public Uri Uri
        {
            get
            {
                //set action in properties for file to 'resource'
                return new Uri(@"pack://application:,,,/ElleVo.Calculations;component/Reports/CalculationsReport.igr");
            }
        }

        public Dictionary<string, object> DataSources { get { return dataSources; } }
        /// <summary>
        /// No report parameters are supplied, so callers receive null rather than an empty
        /// dictionary.
        /// </summary>
        public Dictionary<string, object> Parameters { get { return null; } }
        public ViewModelBase ViewModelBase { get { return calculationsReportVM; } }

        /// <summary>
        /// Source objects for the report.
        /// </summary>
        public CalculationsReportViewModel CalculationsReportVM
        {
            get { return calculationsReportVM; }
            set
            {
                calculationsReportVM = value;
            }
        }
        #endregion   
        #region IDisposable

        public void Dispose()
        {
            calculationsReportVM.Dispose();
        }
        #endregion
    }
}
