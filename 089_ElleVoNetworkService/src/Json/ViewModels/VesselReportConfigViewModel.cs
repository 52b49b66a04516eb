/*
 * Wraps a VesselReportConfig for data binding. The Id and DataSource setters write through to the
 * wrapped config and raise a change notification only when the value really changes. The selected
 * data source is held here as an object, but the config stores only its Id, so the constructor
 * looks the saved Id up again through RealTimeObservationService.
 */
using System;
using Caliburn.Micro;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.Json.Models;

namespace ElleVo.NetworkService.Json.ViewModels
{
    internal class VesselReportConfigViewModel : PropertyChangedBase
    {
        private DataSource dataSource;

        public VesselReportConfigViewModel(VesselReportConfig config)
        {
            Config = config;
            // The choices come from the static VesselReportConfig.BodyStateDataSource list, not
            // from the config being edited.
            AvailableDataSources = new BindableCollection<BodyStateDataSource>(VesselReportConfig.BodyStateDataSource);
            dataSource = RealTimeObservationService.FindBodyStateDataSource(config.DataSourceId);
        }

        public VesselReportConfig Config { get; }

        public string Id
        {
            get
            {
                return Config.Id;
            }
            set
            {
                if (Config.Id == value)
                    return;
                Config.Id = value;
                NotifyOfPropertyChange(() => Id);
            }
        }

        public BindableCollection<BodyStateDataSource> AvailableDataSources { get; }

        public DataSource DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                // The comparison is by reference, so a different object with the same Id still
                // counts as a change and is written through.
                if (ReferenceEquals(dataSource, value))
                    return;
                dataSource = value;
                // Clearing the selection with null stores Guid.Empty in the config instead of
                // keeping the old Id.
                Config.DataSourceId = dataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(() => DataSource);
            }
        }

    }

}
