/*
 * Settings page for a towed body that edits a Config object directly. Name, IsEnabled, Algorithm
 * and the reference body source write through to Config and raise change notifications only when
 * the value actually changes. The five sensor inputs are handed to generic config view models,
 * each paired with a string converter for its unit. The reference body is held as a DataSource
 * object for the picker binding, while Config keeps only its id.
 */
using System;
using System.Windows;
using Caliburn.Micro;
using ElleVo.ConnectionService.TowedBody.Models;
using ElleVo.Common.Converters;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.ConnectionService.TowedBody.ViewModels
{
    internal class ConfigViewModel : Screen
    {
        /// <summary>
        /// Resolved from the configured id at construction and replaced by the picker; Config
        /// receives only its Id.
        /// </summary>
        private DataSource referenceBodyStateSource;

        public ConfigViewModel(Models.Config config)
        {
            DisplayName = "Config";
            Config = config;
            // The options are copied once into a bindable collection; each tuple pairs an
            // Algorithm with two display strings.
            AlgorithmOptions = new BindableCollection<Tuple<Algorithm, string, string>>(Models.Config.AlgorithmOptions);

            // The source list is a snapshot taken when the page is built, so sources that appear
            // later are not offered until a new page is created.
            AvailableBodyDataSources = new BindableCollection<BodyStateDataSource>(RealTimeObservationService.Instance.AllBodyStateDataSources());
            referenceBodyStateSource = RealTimeObservationService.FindBodyStateDataSource(config.ReferenceBodyDataSourceId);

            // One converter instance is shared by all inputs of the same unit, for example the
            // single length converter for z-offset, cable length and depth.
            var angleConverter = new AngleStringConverter();
            DirectionConfig = new ObservationDataProviderExConfigViewModel<HeadingObservation, Angle>(config.DirectionConfig, angleConverter);

            var distanceConverter = new LengthStringConverter();
            ZOffsetConfig = new ObservationDataProviderExConfigViewModel<DistanceObservation, Length>(config.ZOffsetConfig, distanceConverter);
            CableLengthConfig = new ObservationDataProviderExConfigViewModel<DistanceObservation, Length>(config.CableLengthConfig, distanceConverter);
            DepthConfig = new ObservationDataProviderExConfigViewModel<DistanceObservation, Length>(config.DepthConfig, distanceConverter);

            var scaleConverter = new ScaleStringConverter();
            CatenaryFactorConfig = new ObservationDataProviderExConfigViewModel<DoubleObservation, Scale>(config.CatenaryFactorConfig, scaleConverter);
        }


        public Models.Config Config { get; }

        public string Name
        {
            get => Config.Name;
            set
            {
                // The equality check stops a notification when the binding writes back the same
                // value; the new name goes straight into the shared Config.
                if (Config.Name == value) return;
                Config.Name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }

        public bool IsEnabled
        {
            get => Config.IsEnabled;
            set
            {
                if (Config.IsEnabled == value) return;
                Config.IsEnabled = value;
                NotifyOfPropertyChange(() => IsEnabled);
            }
        }

        // Algorithm
        public BindableCollection<Tuple<Algorithm, string, string>> AlgorithmOptions { get; }

        public Algorithm Algorithm
        {
            get => Config.Algorithm;
            set
            {
                if (Config.Algorithm == value) return;
                Config.Algorithm = value;
                NotifyOfPropertyChange(() => Algorithm);
                // DirectionVisibility is computed from Algorithm, so it must be notified here as
                // well or the direction input would not show or hide when the algorithm changes.
                NotifyOfPropertyChange(() => DirectionVisibility);
            }
        }

        // Reference Body
        public BindableCollection<BodyStateDataSource> AvailableBodyDataSources { get; }

        public DataSource ReferenceBodyDataSource
        {
            get => referenceBodyStateSource;
            set
            {
                // ReferenceEquals compares the selected instance, so a different object for the
                // same source still updates. Clearing the selection stores Guid.Empty as the id.
                if (ReferenceEquals(referenceBodyStateSource, value)) return;
                referenceBodyStateSource = value;
                Config.ReferenceBodyDataSourceId = referenceBodyStateSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(() => ReferenceBodyDataSource);
            }
        }

        // Z-Offset
        public ObservationDataProviderExConfigViewModel<DistanceObservation, Length> ZOffsetConfig { get; }

        // Direction
        public ObservationDataProviderExConfigViewModel<HeadingObservation, Angle> DirectionConfig { get; }

        // Cable Length
        public ObservationDataProviderExConfigViewModel<DistanceObservation, Length> CableLengthConfig { get; }

        // Catenary Factor
        public ObservationDataProviderExConfigViewModel<DoubleObservation, Scale> CatenaryFactorConfig { get; }

        // Depth 
        public ObservationDataProviderExConfigViewModel<DistanceObservation, Length> DepthConfig { get; }

        /// <summary>
        /// The direction input is shown only for the Direction algorithm.
        /// </summary>
        public Visibility DirectionVisibility => Algorithm != Algorithm.Direction ? Visibility.Collapsed : Visibility.Visible;
    }
}
