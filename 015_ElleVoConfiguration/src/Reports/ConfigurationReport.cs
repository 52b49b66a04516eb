/*
 * Describes the configuration report to the report host: a fixed title, a fixed description, the
 * pack URI of the report definition, and one data source built from a
 * ConfigurationReportViewModel. The constructor builds that view model from the configuration and
 * preferences, then registers its Data collection under the key "ConfigurationReportData".
 * Disposing the report disposes whichever view model it currently holds.
 */
using System;
using System.Collections.Generic;

using ElleVo.Common.Commands;
using ElleVo.Common.Interfaces;
using ElleVo.Configuration.Reports.ViewModels;

namespace ElleVo.Configuration.Reports
{
    internal class ConfigurationReport : INavViewReport, IDisposable
    {
        ConfigurationReportViewModel configurationReportVM;

        Dictionary<string, object> dataSources;

        public ConfigurationReport(ProjectConfiguration configuration, Preferences preferences)
        {
            this.ConfigurationReportVM = new ConfigurationReportViewModel(configuration, preferences);

            dataSources = new Dictionary<string, object>();
            // The collection object is stored by reference, so rows added to it later appear in
            // this data source. If the view model's Data property is replaced later, this entry is
            // not updated.
            dataSources.Add("ConfigurationReportData", this.ConfigurationReportVM.Data);
        }

        public string Title
        {
            get
            {
                return "Configuration Report";
            }
        }

        public string Description
        {
            get
            {
                return "Project configuration parameters";
            }
        }

        public Uri Uri
        {
            get
            {
                return new Uri("pack://application:,,,/ElleVo.Configuration;component/Reports/ConfigurationReport.igr");
            }
        }

        public Dictionary<string, object> DataSources
        {
            get
            {
                return dataSources;
            }
        }

        public Dictionary<string, object> Parameters
        {
            get
            {
                // The report has no parameters, and callers get null rather than an empty
                // dictionary.
                return null;
            }
        }
        public ElleVo.Common.ViewModel.ViewModelBase ViewModelBase
        {
            get
            {
                return this.ConfigurationReportVM;
            }
        }

        public ConfigurationReportViewModel ConfigurationReportVM
        {
            get
            {
                return configurationReportVM;
            }
            set
            {
                configurationReportVM = value;
            }
        }

        public void Dispose()
        {
            // This disposes the view model held now. If the public setter was used, that can
            // differ from the one whose Data sits in DataSources.
            this.configurationReportVM.Dispose();
        }
    }
}
