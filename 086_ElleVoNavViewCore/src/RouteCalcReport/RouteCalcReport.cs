/*
 * Wraps a route calculation report for the report host. It builds one view model from the
 * cut-to-length tool data and exposes that view model's Data collection as the only data source.
 * It points at a layout file and passes disposal on to the view model.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.RouteCalcReport.ViewModels;
using ElleVo.NavViewCore.Routes.ViewModels;

namespace ElleVo.NavViewCore.RouteCalcReport
{
    class RouteCalcReport : INavViewReport, IDisposable
    {
        public RouteCalcReport(CutToLengthToolViewModel routeCalcData)
        {
            RouteCalcReportVM = new RouteCalcReportViewModel(routeCalcData);

            dataSources = new Dictionary<string, object>();
            // Reads the field that the RouteCalcReportVM setter just filled. The dictionary holds
            // a reference to the collection itself, so replacing RouteCalcReportVM later leaves
            // this entry pointing at the old collection.
            dataSources.Add("RouteCalcReportData", routeCalcReportVM.Data);
        }

        private RouteCalcReportViewModel routeCalcReportVM;
        private Dictionary<string, object> dataSources;

        public string Title => "RouteCalc Report";
        public string Description => "dorneTia Route Calculation Report";
        /// <summary>
        /// Pack URI into the ElleVo.RouteCalcQc assembly, so that assembly has to be loaded for
        /// the layout to resolve.
        /// </summary>
        public Uri Uri => new Uri(@"pack://application:,,,/ElleVo.RouteCalcQc;component/Reports/RouteCalcReport.igr");

        public Dictionary<string, object> DataSources => dataSources;

        /// <summary>
        /// No report parameters are supplied; consumers get null rather than an empty dictionary.
        /// </summary>
        public Dictionary<string, object> Parameters => null;

        public ViewModelBase ViewModelBase => routeCalcReportVM;

        public RouteCalcReportViewModel RouteCalcReportVM { get => routeCalcReportVM; set => routeCalcReportVM = value; }

        /// <summary>
        /// Disposes the current view model, which may be a replacement assigned through
        /// RouteCalcReportVM.
        /// </summary>
        public void Dispose()
        {
            routeCalcReportVM.Dispose();
        }
    }
}
