/*
 * Wraps the geodesy data as a navigable report. The constructor builds the view model, which
 * assembles the report data at once, and publishes that model's Data collection as the single data
 * source. The view model is shared through two properties and is disposed with the report.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Models;
using ElleVo.Geodetics.Reports.ViewModels;
using System;
using System.Collections.Generic;

namespace ElleVo.Geodetics.Reports
{
    class GeodesyReport : INavViewReport, IDisposable
    {
        private GeodesyReportViewModel geodesyReportVM;
        private Dictionary<string, object> dataSources;

        public GeodesyReport(GeodesyModel geodesy)
        {
            GeodesyReportVM = new GeodesyReportViewModel(geodesy);
            dataSources = new Dictionary<string, object>();
            // The same collection instance is registered, so any rows added to Data later also
            // appear under this key.
            dataSources.Add("GeodesyReportData", GeodesyReportVM.Data);
        }

        public string Title
        {
            get { return "Geodesy Report"; }
        }

        public string Description
        {
            get { return "Project geodesy parameters"; }
        }

        public Uri Uri
        {
            get { return new Uri("pack://application:,,,/ElleVo.Geodetics;component/Reports/GeodesyReport.igr"); }
        }
        public Dictionary<string, object> DataSources
        {
            get { return dataSources; }
        }

        public Dictionary<string, object> Parameters
        {
            // No report parameters are supplied; callers get null rather than an empty dictionary.
            get { return null; }
        }
        public ViewModelBase ViewModelBase
        {
            get { return geodesyReportVM; }
        }
        public GeodesyReportViewModel GeodesyReportVM
        {
            get { return geodesyReportVM; }
            set { geodesyReportVM = value; }
        }

        public void Dispose()
        {
            geodesyReportVM.Dispose();
        }
    }
}
