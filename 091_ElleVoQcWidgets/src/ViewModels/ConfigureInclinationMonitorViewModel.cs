/*
 * Edits an inclination monitor's settings in a dialog through a private copy of its config. The
 * copy is made on construction and on revert, and every property reads and writes that copy. The
 * monitor changes only when SaveChangesAsync passes the copy to UpdateConfig, and HasChanges
 * compares the copy with the monitor's current config. The two data-source pickers list the
 * pitch/roll and heading sources the real-time observation service returns, and a chosen source is
 * stored in the copy as its id.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Units;
using ElleVo.Common.Helpers;
using ElleVo.QcWidgets.Models;

namespace ElleVo.QcWidgets.ViewModels
{
    internal class ConfigureInclinationMonitorViewModel : SaveableScreenAsync
    {
        #region Private Member Variables

        private readonly InclinationMonitor inclinationMonitor;
        /// <summary>
        /// The working copy that the bound properties edit. It is replaced whenever UpdateFromModel
        /// runs, which discards unsaved edits.
        /// </summary>
        private InclinationMonitorConfig config;

        private DataSource<PitchRollObservation> pitchRollDataSource;
        private DataSource<HeadingObservation> referenceHeadingDataSource;

        #endregion Private Member Variables

        #region Constructors

        public ConfigureInclinationMonitorViewModel(InclinationMonitor inclinationMonitor, DialogButtons dialogButtons = DialogButtons.OkCancel) : base(dialogButtons)
        {
            DisplayName = "Configure Inclination Monitor";

            this.inclinationMonitor = inclinationMonitor;
            PitchRollDataSources = new BindableCollection<DataSource<PitchRollObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<PitchRollObservation>());
            ReferenceHeadingDataSources = new BindableCollection<DataSource<HeadingObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<HeadingObservation>());

            // Options are copied from the static list on InclinationMonitorConfig; each tuple
            // pairs a display type with two strings.
            ChartDisplayTypeOptions = new ObservableCollection<Tuple<ChartDisplayType, string, string>>(InclinationMonitorConfig.ChartDisplayTypeOptions);

            UpdateFromModel();
        }

        #endregion Constructors

        #region Private Methods

        private void UpdateFromModel()
        {
            // Copying keeps edits off the monitor until they are saved. The selections are
            // assigned through their setters, so they raise change notifications. If
            // FindDataSource returns null, the selection becomes null and the copied id is kept.
            config = new InclinationMonitorConfig(inclinationMonitor.Config);
            PitchRollDataSource = RealTimeObservationService.FindDataSource<PitchRollObservation>(config.PitchRollDataSourceId);
            ReferenceHeadingDataSource = RealTimeObservationService.FindDataSource<HeadingObservation>(config.ReferenceHeadingDataSourceId);
        }

        #endregion Private Methods

        #region Public Properties

        public string Name
        {
            get => config.Name;
            set => config.Name = value;
        }

        #region Pitch Roll

        public BindableCollection<DataSource<PitchRollObservation>> PitchRollDataSources { get; }
        
        public DataSource PitchRollDataSource
        {
            get => pitchRollDataSource;
            set
            {
                if (pitchRollDataSource == value) return;

                // A value that is not a pitch/roll source becomes null through the as-cast. The
                // stored id is then left as it was, so clearing the selection does not clear the
                // saved source.
                pitchRollDataSource = value as DataSource<PitchRollObservation>;

                if (pitchRollDataSource != null)
                {
                    config.PitchRollDataSourceId = pitchRollDataSource.Id;
                }

                NotifyOfPropertyChange(nameof(PitchRollDataSource));
            }
        }

        /// <summary>
        /// These pass straight through to the working copy and raise no change notification of
        /// their own.
        /// </summary>
        public Angle MinimumAcceptedValue
        {
            get => config.MinimumAcceptedValue;
            set => config.MinimumAcceptedValue = value;
        }

        public Angle MaximumAcceptedValue
        {
            get => config.MaximumAcceptedValue;
            set => config.MaximumAcceptedValue = value;
        }

        public bool RotatePitchRoll
        {
            get => config.RotatePitchRoll;
            set => config.RotatePitchRoll = value;
        }

        #endregion Pitch Roll

        #region Heading

        public BindableCollection<DataSource<HeadingObservation>> ReferenceHeadingDataSources { get; }

        public DataSource ReferenceHeadingDataSource
        {
            get => referenceHeadingDataSource;
            set
            {
                if (referenceHeadingDataSource == value) return;

                // Same rule as the pitch/roll picker: a non-heading value leaves the selection
                // null and the saved id unchanged.
                referenceHeadingDataSource = value as DataSource<HeadingObservation>;

                if (referenceHeadingDataSource != null)
                {
                    config.ReferenceHeadingDataSourceId = referenceHeadingDataSource.Id;
                }

                NotifyOfPropertyChange(nameof(ReferenceHeadingDataSource));
            }
        }

        public Angle TargetHeading
        {
            get => config.TargetHeading;
            set => config.TargetHeading = value;
        }

        #endregion Heading

        #region Other

        public TimeSpan HistoryDuration
        {
            get => config.HistoryDuration;
            // Values outside the config's minimum and maximum history durations are stored as the
            // nearer limit, so anything shorter than the minimum is saved as the minimum.
            set => config.HistoryDuration = MathHelpers.Clamp(
                value, InclinationMonitorConfig.MinimumHistoryDuration, InclinationMonitorConfig.MaximumHistoryDuration);
        }
        
        public ObservableCollection<Tuple<ChartDisplayType, string, string>> ChartDisplayTypeOptions { get; }

        public ChartDisplayType ChartDisplayType
        {
            get => config.ChartDisplayType;
            set => config.ChartDisplayType = value;
        }

        #endregion Other

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// True when the working copy differs from the monitor's live config according to
        /// InclinationMonitorConfig's Equals, so it depends on which fields that comparison
        /// includes.
        /// </summary>
        public override bool HasChanges() => !config.Equals(inclinationMonitor.Config);

        public override Task SaveChangesAsync()
        {
            // This completes synchronously; the returned task only satisfies the async base
            // signature.
            inclinationMonitor.UpdateConfig(config);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Reverting rebuilds the working copy and both selections from the monitor's current
        /// config.
        /// </summary>
        public override void RevertChanges() => UpdateFromModel();

        #endregion Public Methods
    }
}
