/*
 * Builds the rows for the configuration report. Each CreateReport call appends one
 * ConfigurationReportData row holding the project configuration, unit names taken from the
 * preferences, a title and a generation timestamp. The parameterless constructor leaves the
 * collection empty, while the two-argument constructor adds a single row straight away.
 */
using System;
using System.Collections.ObjectModel;

using ElleVo.Common.Commands;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Units;


namespace ElleVo.Configuration.Reports.ViewModels
{
    public class ConfigurationReportViewModel : ViewModelBase
    {
        public ConfigurationReportViewModel()
        {
            this.Data = new ObservableCollection<ConfigurationReportData>();
        }

        public ConfigurationReportViewModel(ProjectConfiguration configuration, Preferences preferences)
        {
            this.Data = new ObservableCollection<ConfigurationReportData>();
            this.CreateReport(configuration, preferences);
        }

        public ObservableCollection<ConfigurationReportData> Data { get; set; }

        public void CreateReport(ProjectConfiguration configuration, Preferences preferences)
        {
            ConfigurationReportData data = new ConfigurationReportData(configuration, preferences);
            // The "g" format is the current culture's short date plus short time. It is captured
            // when the row is created.
            data.CreatedDateTime = string.Format("Report Generated at {0}", DateTime.Now.ToString("g"));
            data.ReportTitle = "Configuration and Preferences Report";
            this.Data.Add(data);
        }
    }

    public class ConfigurationReportData
    {
        public ConfigurationReportData(ProjectConfiguration configuration, Preferences preferences)
        {
            this.Configuration = configuration;

            // Distance units are looked up through LengthUnits to get a display name. Speed and
            // sound-velocity units only use their ToString text.
            var uom = LengthUnits.GetUnit(preferences.DistanceUoM);
            this.DistanceUoM = uom.Name;
            this.SpeedUoM = preferences.SpeedUoM.ToString();
            this.SoundVelocityUoM = preferences.SoundVelocityUoM.ToString();
        }
        public string ReportTitle { get; set; }
        public string CreatedDateTime { get; set; }

        public ProjectConfiguration Configuration { get; set; }

        public string DistanceUoM { get; set; }
        public string SpeedUoM { get; set; }
        public string SoundVelocityUoM { get; set; }
    }
}
