/*
 * Edits a Config in place for a settings tab. The name and enabled flag write straight through,
 * and the two data-source pickers keep the selected source object while storing only its Id in the
 * Config. The lists of offered sources are read once from RealTimeObservationService when the view
 * model is built. The current selections are then looked up from the ids already saved in the
 * Config.
 */
using System;
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.Environmental.Models;
using ElleVo.NavViewCore.Observations;
namespace ElleVo.ConnectionService.Environmental.ViewModels
{
    internal class ConfigViewModel : Screen
    {
        /// <summary>
        /// Selected sources are kept as objects for binding; the Config holds only their ids, which
        /// the property setters below write.
        /// </summary>
        private DataSource referenceBodyStateSource;
        private DataSource windLinearVelocityDataSource;
        
        public ConfigViewModel(Config config)
        {
            DisplayName = "Config";
            Config = config;

            // A snapshot of the sources known at construction, so sources registered later are not
            // offered until a new view model is built.
            AvailableBodyDataSources = new BindableCollection<BodyStateDataSource>(RealTimeObservationService.Instance.AllBodyStateDataSources());
            referenceBodyStateSource = RealTimeObservationService.FindBodyStateDataSource(Config.ReferenceBodyDataSourceId);

            AvailableLinearVelocityDataSources = new BindableCollection<DataSource<LinearVelocityObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<LinearVelocityObservation>());
            windLinearVelocityDataSource = RealTimeObservationService.FindDataSource<LinearVelocityObservation>(Config.WindLinearVelocityDataSourceId);
        }
        public Config Config { get; }
        public string Name
        {
            get { return Config.Name; }
            set
            {
                // An equal value returns early, so no change notification is raised and the Config
                // is not rewritten.
                if (Config.Name == value)
                {
                    return;
                }
                Config.Name = value;
                NotifyOfPropertyChange("Name");
            }
        }
        public bool IsEnabled
        {
            get { return Config.IsEnabled; }
            set
            {
                if (Config.IsEnabled == value)
                {
                    return;
                }
                Config.IsEnabled = value;
                NotifyOfPropertyChange("IsEnabled");
            }
        }

        public BindableCollection<BodyStateDataSource> AvailableBodyDataSources { get; }

        public DataSource ReferenceBodyDataSource
        {
            get { return referenceBodyStateSource; }
            set
            {
                if (referenceBodyStateSource == value)
                {
                    return;
                }
                referenceBodyStateSource = value;
                // A null selection is stored as Guid.Empty; any other source stores its Id.
                Config.ReferenceBodyDataSourceId = referenceBodyStateSource != null ? referenceBodyStateSource.Id : Guid.Empty;
                NotifyOfPropertyChange("ReferenceBodyDataSource");
            }
        }

        public BindableCollection<DataSource<LinearVelocityObservation>> AvailableLinearVelocityDataSources { get; }

        public DataSource WindLinearVelocityDataSource
        {
            get { return windLinearVelocityDataSource; }
            set
            {
                if (windLinearVelocityDataSource == value)
                {
                    return;
                }
                windLinearVelocityDataSource = value;
                Config.WindLinearVelocityDataSourceId = windLinearVelocityDataSource != null ? windLinearVelocityDataSource.Id : Guid.Empty;
                NotifyOfPropertyChange("WindLinearVelocityDataSource");
            }
        }
        
        public Angle WindAngleCMinusO
        {
            // Writes straight to the Config and, unlike the other setters, raises no change
            // notification.
            get { return Config.WindAngleCMinusO; }
            set { Config.WindAngleCMinusO = value; }
        }
    }
}
