namespace ElleVo.IO.Rov.Lanbedex.Lext1.ViewModels
{
    using System;
    using Caliburn.Micro;
    using Common.Helpers;
    using Common.Time;
    using ElleVo.NavViewCore.Observations;
	using Lanbedex.ViewModels;
    using Models;

    /// <summary>
    /// Provide the user with editable settings for the NMEA0183 decode strategy.
    /// </summary>
    internal class ConfigureLext1ViewModel : ConfigureDecodeStrategyViewModel
    {
        private DataSource vesselReferenceBodyStateSource;
        private DataSource rovReferenceBodyStateSource;
        private DataSource<DistanceObservation> kpDataSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureLext1ViewModel" /> class.
        /// </summary> 
        /// <param name="decodeStrategy">Provide the settings for this strategy.</param>
        public ConfigureLext1ViewModel(Lext1DecodeStrategy decodeStrategy)
            : base(decodeStrategy)
        {
            // The data source lists are filled before UpdateFromModel so the selected sources can
            // be shown against them once the view binds.
            DisplayName = "Configure LEXT1";
            // This is a snapshot taken when the view model is built. Sources registered later do
            // not appear until a new view model is created.
            AvailableBodyDataSources = new BindableCollection<BodyStateDataSource>(RealTimeObservationService.Instance.AllBodyStateDataSources());
            AvailableDistanceDataSources = new BindableCollection<DataSource<DistanceObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<DistanceObservation>());
            // This must run last in the constructor. It creates the editable Config copy that
            // every property below reads and writes.
            UpdateFromModel();
        }

        /// <summary>
        /// Gets the original source decode strategy.
        /// </summary>
        public Lext1DecodeStrategy Lext1DecodeStrategy => DecodeStrategy as Lext1DecodeStrategy;

        /// <summary>
        /// Gets the stored configuration that is maintained by this view model.
        /// </summary>
        public Lext1Config Config { get; private set; }

        /// <summary>
        /// Gets or sets the latency of the OEM file, measured from when the OEM file reports the event until the time it is
        /// written to the OEM file.
        /// </summary>
        public string Latency
        {
            // Shows the stored, already clamped latency rather than the text the user typed.
            get => Config.Latency.ToAgeSecondsString(3);
            set
            {
                // Text that cannot be parsed is ignored, so Config keeps its previous latency and
                // no change is raised.
                var timespan = value.ParseStringToTimeSpan();
                if (timespan != null)
                {
                    // Out-of-range input is clamped, not rejected. For example, 5 seconds is
                    // stored as 3 seconds and -1 second as 0.
                    Config.Latency = MathHelpers.Clamp(timespan.Value, Lext1Config.MinimumLatency, Lext1Config.MaximumLatency);
                    // The change is raised even when clamping altered the value, so the view
                    // redisplays the clamped figure instead of the typed one.
                    NotifyOfPropertyChange(nameof(Latency));
                }
            }
        }

        /// <summary>
        /// Holds the terminator as escaped text such as \r\n. Config.GetNewLineValue turns it into
        /// bytes.
        /// </summary>
        public string NewLine
        {
	        get
	        {
		        return Config.NewLine;
            }
	        set
	        {
		        Config.NewLine = value;
	        }
        }

        /// <summary>
        /// Gets the collection of available body data sources. 
        /// </summary>
        public BindableCollection<BodyStateDataSource> AvailableBodyDataSources { get; }

        /// <summary>
        /// Gets or sets the current vessel reference body data source.
        /// </summary>
        public DataSource VesselReferenceBodyDataSource
        {
            get => vesselReferenceBodyStateSource;
            set
            {
                // Returning early on the same instance avoids writing the Id back to Config and
                // raising a change for nothing.
                if (vesselReferenceBodyStateSource == value)
                {
                    return;
                }

                vesselReferenceBodyStateSource = value;
                // Clearing the selection stores Guid.Empty. Config never holds a null id.
                Config.VesselReferenceBodyDataSourceId = vesselReferenceBodyStateSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(VesselReferenceBodyDataSource));
            }
        }

        /// <summary>
        /// Gets or sets the current rov reference body data source.
        /// </summary>
        public DataSource RovReferenceBodyDataSource
        {
            get => rovReferenceBodyStateSource;
            set
            {
                if (rovReferenceBodyStateSource == value)
                {
                    return;
                }

                rovReferenceBodyStateSource = value;
                // Clearing the selection stores Guid.Empty, the same as for the vessel source.
                Config.RovReferenceBodyDataSourceId = rovReferenceBodyStateSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(RovReferenceBodyDataSource));
            }
        }

        /// <summary>
        /// Gets the list of available distance observation based data sources.
        /// </summary>
        public BindableCollection<DataSource<DistanceObservation>> AvailableDistanceDataSources { get; }

        /// <summary>
        /// Gets or sets the current KP data source.
        /// </summary>
        public DataSource KpDataSource
        {
            get => kpDataSource;
            set
            {
                if (kpDataSource == value)
                {
                    return;
                }

                // A source that is not a DataSource<DistanceObservation> becomes null here, so its
                // Id is stored as Guid.Empty.
                kpDataSource = value as DataSource<DistanceObservation>;
                Config.KpDataSourceId = kpDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(KpDataSource));
            }
        }

        /// <summary>
        /// Update the view from the model.
        /// </summary>
        private void UpdateFromModel()
        {
            // Edits go to a copy, so the strategy's live Config changes only in SaveChanges.
            // HasChanges depends on this separation.
            Config = new Lext1Config(Lext1DecodeStrategy.Config);
            // The backing fields are set directly so the property setters do not write the ids
            // back into the copy.
            vesselReferenceBodyStateSource = RealTimeObservationService.FindBodyStateDataSource(Config.VesselReferenceBodyDataSourceId);
            rovReferenceBodyStateSource = RealTimeObservationService.FindBodyStateDataSource(Config.RovReferenceBodyDataSourceId);
            kpDataSource = RealTimeObservationService.FindDataSource<DistanceObservation>(Config.KpDataSourceId);
            NotifyOfPropertyChange(string.Empty);
        }

        /// <summary>
        /// Check if there are changes made to the model that have not been saved.
        /// </summary>
        /// <returns>Returns true if the view has changes that have not been saved.</returns>
        public override bool HasChanges()
        {
            // The comparison is by value through Lext1Config.Equals, so changing a setting and
            // then restoring it reports no change.
            return !Config.Equals(Lext1DecodeStrategy.Config);
        }

        /// <summary>
        /// Save the changes to the model (e.g. save the view to the model).
        /// </summary>
        public override void SaveChanges()
        {
            // The strategy takes the edited copy first. UpdateFromModel then takes a fresh copy of
            // the saved state, so later edits stay apart from it.
            Lext1DecodeStrategy.UpdateConfig(Config);
            UpdateFromModel();
        }

        /// <summary>
        /// Revert any changes made (e.g. revert the view back to the model).
        /// </summary>
        public override void RevertChanges()
        {
            // Reverting drops the edited copy and rebuilds it from the strategy's current Config.
            UpdateFromModel();
        }
    }
}
