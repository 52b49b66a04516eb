/*
 * Lets a dialog edit a ProfilerSettings object through a working copy, localConfig, so nothing
 * reaches the caller's settings until SaveChanges runs. Plain properties read and write
 * localConfig directly. Data source properties hold the selected DataSource object and write only
 * its Id into localConfig. The file-control, warning-limit and bin-control child view models are
 * built on sub-objects of localConfig, and they are saved, reverted and checked for changes
 * together with it. UpdateFromModel reloads the copy from settings and turns each stored Id back
 * into an entry from the RealTimeObservationService lists; it runs at construction, on every
 * activation and on revert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.AdcpProfiler.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Framework.ViewModels;
using ElleVo.Framework.ViewModels;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.AdcpProfiler.ViewModels
{
    /// <summary>
    /// HasChanges, SaveChanges and RevertChanges override the SaveableScreen members. All three
    /// work over the pair settings and localConfig plus the three child view models.
    /// </summary>
    class SettingsViewModel : SaveableScreen
    {
        /// <summary>
        /// The caller's settings object and the baseline for HasChanges and UpdateFromModel. Only
        /// SaveChanges writes to it.
        /// </summary>
        protected readonly ProfilerSettings settings;
        /// <summary>
        /// Working copy that every bound property edits. Comparing it with settings through Equals
        /// is the main part of HasChanges.
        /// </summary>
        private ProfilerSettings localConfig;
        /// <summary>
        /// Selected source objects, one per kind of input, that the view binds to. Each setter
        /// stores only the object's Id in localConfig, and UpdateFromModel resolves the stored Ids
        /// back into these fields.
        /// </summary>
        private DataSource<AdcpProfileSectionObservation> adcpDataSource;
        private DataSource<HeadingObservation> headingDataSource;
        private DataSource<ElevationObservation> elevationDataSource;
        private DataSource<Geographic2DObservation> geographic2DDataSource;
        private DataSource<TemperatureObservation> temperatureDataSource;
        private DataSource<ElevationObservation> seabedElevationDataSource;
        /// <summary>
        /// Held as BodyStateDataSource rather than DataSource&lt;T&gt;. Its list comes from
        /// AllBodyStateDataSources, not from the OfType filter used for the others.
        /// </summary>
        private BodyStateDataSource bodyStateDataSource;
        private DataSource<VelocityHorizontalObservation> velocityHorizontalDataSource;

        private FileControlViewModel fileControlViewModel;
        private WarningLimitsViewModel warningLimitsViewModel;
        /// <summary>
        /// Created on the first read of OpenDeviceDialogCommand and reused after that.
        /// </summary>
        private RelayCommand openDeviceDialogCommand;

        public SettingsViewModel(ProfilerSettings settings, DialogButtons buttons = DialogButtons.OkCancel)
            : base(buttons)
        {
            // settings is the baseline for every save, revert and change check, so null is
            // rejected at once.
            if (settings == null) { throw new ArgumentNullException(); }
            this.settings = settings;
            // localConfig starts as a copy made by the ProfilerSettings copy constructor. Edits go
            // there, not to settings.
            localConfig = new ProfilerSettings(settings);
            SourceSettingsVisibility = Visibility.Visible;
            HasElevationSource = true;
            
            // The child view models must exist before UpdateFromModel runs at the end of the
            // constructor, because it calls RevertChanges on each of them. They get
            // DialogButtons.None, and this class drives their save and revert.
            FileControlViewModel = new FileControlViewModel(localConfig.FileControl, DialogButtons.None);
            WarningLimitsViewModel = new WarningLimitsViewModel(localConfig.WarningLimits, DialogButtons.None);
            BinControlSettingsViewModel = new BinControlSettingsViewModel(localConfig.BinControlSettings, DialogButtons.None);

            // Fixed list of the three orientation choices offered to the view. OrientationControl
            // stores the chosen one in localConfig.
            AvailableOrientationControlOptions = new BindableCollection<AdcpOrientationControl>()
            {
                AdcpOrientationControl.FromMessage,
                AdcpOrientationControl.Down,
                AdcpOrientationControl.Up,
            };

            // Runs last, so the data source selections are resolved against the service lists and
            // Refresh updates the view with everything in place.
            UpdateFromModel();
        }
        /// <summary>
        /// Plain auto-properties with no change notification. They are set only in the constructor,
        /// before any binding reads them.
        /// </summary>
        public Visibility SourceSettingsVisibility { get; set; }

        /// <summary>
        /// Never assigned in this class, so it keeps default(Visibility), which is Visible.
        /// </summary>
        public Visibility ContinuousSettingsVisibility { get; set; }

        public bool HasElevationSource { get; set; }

        public BindableCollection<AdcpOrientationControl> AvailableOrientationControlOptions { get; }

        public AdcpOrientationControl OrientationControl
        {
            get { return localConfig.OrientationControl; }
            set
            {
                localConfig.OrientationControl = value;
                NotifyOfPropertyChange(nameof(OrientationControl));
            }
        }

        #region Datasources
        /// <summary>
        /// Lazy sequence that yields None first, then every AdcpProfileSectionObservation source
        /// the service holds at that moment. It is re-queried on each enumeration, so the list
        /// follows sources added or removed in the service. The heading, elevation, position,
        /// velocity and temperature lists follow the same pattern.
        /// </summary>
        public IEnumerable<DataSource> AdcpDataSources
        {
            get
            {
                yield return DataSource<AdcpProfileSectionObservation>.None;
                foreach (var i in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<AdcpProfileSectionObservation>>())
                {
                    yield return i;
                }
            }
        }

        public DataSource AdcpDataSource
        {
            get
            {
                return adcpDataSource;
            }
            set
            {
                // Notification is raised only when a different value arrives.
                if (adcpDataSource != value)
                {
                    // A value of another DataSource type makes the as cast yield null, and
                    // Guid.Empty is then stored below.
                    adcpDataSource = value as DataSource<AdcpProfileSectionObservation>;
                    NotifyOfPropertyChange(nameof(AdcpDataSource));
                }
                // This line sits outside the if, so every assignment copies the current Id into
                // localConfig, even when the same source is set again. A null selection stores
                // Guid.Empty.
                localConfig.AdcpDataSource = adcpDataSource?.Id ?? Guid.Empty;
            }
        }


        public DataSource TemperatureDataSource
        {
            get
            {
                return temperatureDataSource;
            }
            set
            {
                if (temperatureDataSource != value)
                {
                    temperatureDataSource = value as DataSource<TemperatureObservation>;
                    NotifyOfPropertyChange(nameof(TemperatureDataSource));
                }
                localConfig.TemperatureDataSource = temperatureDataSource?.Id ?? Guid.Empty;
            }
        }

        /// <summary>
        /// This selection is filled from the same ElevationDataSources list as ElevationDataSource
        /// (see UpdateFromModel), but it is stored in its own localConfig field.
        /// </summary>
        public DataSource SeabedElevationDataSource
        {
            get
            {
                return seabedElevationDataSource;
            }
            set
            {
                if (seabedElevationDataSource != value)
                {
                    seabedElevationDataSource = value as DataSource<ElevationObservation>;
                    NotifyOfPropertyChange(nameof(SeabedElevationDataSource));
                }
                localConfig.SeabedElevationDataSource = seabedElevationDataSource?.Id ?? Guid.Empty;
            }
        }

        public IEnumerable<DataSource> HeadingDataSources
        {
            get
            {
                yield return DataSource<HeadingObservation>.None;
                foreach (var i in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<HeadingObservation>>())
                {
                    yield return i;
                }
            }
        }


        public DataSource HeadingDataSource
        {
            get
            {
                return headingDataSource;
            }
            set
            {
                if (headingDataSource != value)
                {
                    headingDataSource = value as DataSource<HeadingObservation>;
                    NotifyOfPropertyChange(nameof(HeadingDataSource));
                }
                localConfig.HeadingDataSource = headingDataSource?.Id ?? Guid.Empty;
            }
        }


        public bool UseExternalHeading
        {
            get { return localConfig.UseExternalHeading; }
            set
            {
                // The equality guard skips both the write and the notification when the value is
                // unchanged. HeadingCMinusO, the elevation flags and the statistics flags do the
                // same.
                if (localConfig.UseExternalHeading == value) return;
                localConfig.UseExternalHeading = value;
                NotifyOfPropertyChange(nameof(UseExternalHeading));
            }
        }

        public Angle HeadingCMinusO
        {
            get { return localConfig.HeadingCMinusO; }
            set
            {
                if (localConfig.HeadingCMinusO == value) return;
                localConfig.HeadingCMinusO = value;
                NotifyOfPropertyChange(nameof(HeadingCMinusO));
            }
        }

        /// <summary>
        /// No equality guard here, so every assignment raises a notification, even with the same
        /// value. CorrectForVesselSpeed, AveragingSamples, SpeedThreshold, ProcessInterval and Name
        /// behave the same way.
        /// </summary>
        public bool LoggingEnabled
        {
            get { return localConfig.LoggingEnabled; }
            set
            {
                localConfig.LoggingEnabled = value;
                NotifyOfPropertyChange(nameof(LoggingEnabled));
            }
        }

        public IEnumerable<DataSource> ElevationDataSources
        {
            get
            {
                yield return DataSource<ElevationObservation>.None;
                foreach (var i in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<ElevationObservation>>())
                {
                    yield return i;
                }
            }
        }

        public DataSource ElevationDataSource
        {
            get
            {
                return elevationDataSource;
            }
            set
            {
                if (elevationDataSource != value)
                {
                    elevationDataSource = value as DataSource<ElevationObservation>;
                    NotifyOfPropertyChange(nameof(ElevationDataSource));
                }
                localConfig.ElevationDataSource = elevationDataSource?.Id ?? Guid.Empty;
            }
        }

        /// <summary>
        /// Returned straight from the service, with no None entry. So unlike the other lists there
        /// is no "no source" choice. UpdateFromModel does not resolve this selection from the
        /// stored Id, so bodyStateDataSource keeps whatever was last assigned to it.
        /// </summary>
        public IEnumerable<BodyStateDataSource> BodyStateDataSources
        {
            get
            {
                return RealTimeObservationService.Instance.AllBodyStateDataSources();
            }
        }

        public DataSource BodyStateDataSource
        {
            get
            {
                return bodyStateDataSource;
            }
            set
            {
                if (bodyStateDataSource != value)
                {
                    // Anything that is not a BodyStateDataSource becomes null and stores
                    // Guid.Empty below.
                    bodyStateDataSource = value as BodyStateDataSource;
                    NotifyOfPropertyChange(nameof(BodyStateDataSource));
                }
                localConfig.BodyStateDataSource = bodyStateDataSource?.Id ?? Guid.Empty;
            }
        }

        public DataSource Geographic2DDataSource
        {
            get
            {
                return geographic2DDataSource;
            }
            set
            {
                if (geographic2DDataSource != value)
                {
                    geographic2DDataSource = value as DataSource<Geographic2DObservation>;
                    NotifyOfPropertyChange(nameof(Geographic2DDataSource));
                }
                localConfig.Geographic2DDataSource = geographic2DDataSource?.Id ?? Guid.Empty;
            }
        }

        public IEnumerable<DataSource> Geographic2DDataSources
        {
            get
            {
                yield return DataSource<Geographic2DObservation>.None;
                foreach (var i in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<Geographic2DObservation>>())
                {
                    yield return i;
                }
            }
        }

        public DataSource VelocityHorizontalDataSource
        {
            get
            {
                return velocityHorizontalDataSource;
            }
            set
            {
                if (velocityHorizontalDataSource != value)
                {
                    velocityHorizontalDataSource = value as DataSource<VelocityHorizontalObservation>;
                    NotifyOfPropertyChange(nameof(VelocityHorizontalDataSource));
                }
                localConfig.VelocityHorizontalDataSource = velocityHorizontalDataSource?.Id ?? Guid.Empty;
            }
        }

        public IEnumerable<DataSource> VelocityHorizontalDataSources
        {
            get
            {
                yield return DataSource<VelocityHorizontalObservation>.None;
                foreach (DataSource<VelocityHorizontalObservation> i in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<VelocityHorizontalObservation>>())
                {
                    yield return i;
                }
            }
        }

        public IEnumerable<DataSource> TemperatureDataSources
        {
            get
            {
                yield return DataSource<TemperatureObservation>.None;
                foreach (var i in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<TemperatureObservation>>())
                {
                    yield return i;
                }
            }
        }

        #endregion
        public bool CorrectForVesselSpeed
        {
            get { return localConfig.CorrectForVesselSpeed; }
            set
            {
                localConfig.CorrectForVesselSpeed = value;
                NotifyOfPropertyChange(nameof(CorrectForVesselSpeed));
            }
        }

        #region Elevation
        public bool UseExternalElevation
        {
            get { return localConfig.UseExternalElevation; }
            set
            {
                if (localConfig.UseExternalElevation == value) return;
                localConfig.UseExternalElevation = value;
                NotifyOfPropertyChange(nameof(UseExternalElevation));
            }
        }

        public Length ElevationCMinusO
        {
            get { return localConfig.ElevationCMinusO; }
            set
            {
                if (localConfig.ElevationCMinusO == value) return;
                localConfig.ElevationCMinusO = value;
                NotifyOfPropertyChange(nameof(ElevationCMinusO));
            }
        }
        #endregion

        #region Continuous
        public bool ShowMean
        {
            get { return localConfig.ShowMean; }
            set
            {
                if (localConfig.ShowMean == value) return;
                localConfig.ShowMean = value;
                NotifyOfPropertyChange(nameof(ShowMean));
            }
        }

        public bool ShowSmoothedMean
        {
            get { return localConfig.ShowSmoothedMean; }
            set
            {
                if (localConfig.ShowSmoothedMean == value) return;
                localConfig.ShowSmoothedMean = value;
                NotifyOfPropertyChange(nameof(ShowSmoothedMean));
            }
        }

        public bool ShowMedian
        {
            get { return localConfig.ShowMedian; }
            set
            {
                if (localConfig.ShowMedian == value) return;
                localConfig.ShowMedian = value;
                NotifyOfPropertyChange(nameof(ShowMedian));
            }
        }

        /// <summary>
        /// The byte type limits the threshold to 0–255. This class adds no further check, and the
        /// same holds for MinEchoIntensity.
        /// </summary>
        public byte MinCorrelationMagnitude
        {
            get { return localConfig.MinCorrelationMagnitude; }
            set
            {
                if (localConfig.MinCorrelationMagnitude == value) return;
                localConfig.MinCorrelationMagnitude = value;
                NotifyOfPropertyChange(nameof(MinCorrelationMagnitude));
            }
        }

        public byte MinEchoIntensity
        {
            get { return localConfig.MinEchoIntensity; }
            set
            {
                if (localConfig.MinEchoIntensity == value) return;
                localConfig.MinEchoIntensity = value;
                NotifyOfPropertyChange(nameof(MinEchoIntensity));
            }
        }
        /// <summary>
        /// This class applies no range check, so any int, including zero or a negative number, is
        /// passed straight to localConfig.
        /// </summary>
        public int AveragingSamples
        {
            get { return localConfig.AveragingSamples; }
            set
            {
                localConfig.AveragingSamples = value;
                NotifyOfPropertyChange(nameof(AveragingSamples));
            }
        }


        /// <summary>
        /// Exposed under a different name: it reads and writes localConfig.MaxSpeed.
        /// </summary>
        public Speed SpeedThreshold
        {
            get { return localConfig.MaxSpeed; }
            set
            {
                localConfig.MaxSpeed = value;
                NotifyOfPropertyChange(nameof(SpeedThreshold));
            }
        }

        public TimeSpan ProcessInterval
        {
            get { return localConfig.ProcessInterval; }
            set
            {
                localConfig.ProcessInterval = value;
                NotifyOfPropertyChange(nameof(ProcessInterval));
            }
        }
        #endregion

        public string Name
        {
            get { return localConfig.Name; }
            set
            {
                localConfig.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }
        /// <summary>
        /// Assigned once in the constructor. HasChanges, SaveChanges and UpdateFromModel all reach
        /// the child through this property.
        /// </summary>
        public FileControlViewModel FileControlViewModel
        {
            get
            {
                return fileControlViewModel;
            }
            set
            {
                fileControlViewModel = value;
                NotifyOfPropertyChange(nameof(FileControlViewModel));
            }
        }

        public WarningLimitsViewModel WarningLimitsViewModel
        {
            get { return warningLimitsViewModel; }
            set
            {
                // Assigning the same instance again raises no notification.
                if (Equals(value, warningLimitsViewModel)) { return; }
                warningLimitsViewModel = value;
                NotifyOfPropertyChange(nameof(WarningLimitsViewModel));
            }
        }

        /// <summary>
        /// Auto-property with no notification. It is set once in the constructor, before
        /// UpdateFromModel calls RevertChanges on it.
        /// </summary>
        public BinControlSettingsViewModel BinControlSettingsViewModel { get; set; }

        public ICommand OpenDeviceDialogCommand
        {
            get
            {
                if (openDeviceDialogCommand == null)
                {
                    // Execute ignores the parameter. CanExecute re-checks the current
                    // AdcpDataSource each time the command is queried, so the button follows the
                    // selected source.
                    openDeviceDialogCommand = new RelayCommand(
                        param => OpenDeviceDialog(),
                        param => CanOpenDeviceDialog()
                        );
                }
                return openDeviceDialogCommand;
            }
        }

        public void OpenDeviceDialog()
        {
            // Precondition: CanOpenDeviceDialog is true. Nothing here checks AdcpDataSource,
            // Parent or the delegate for null.
            DialogHelper.ShowDialog(AdcpDataSource.Parent.CreateConfigurationContext());
        }

        public bool CanOpenDeviceDialog()
        {
            // CreateConfigurationContext is compared with null, so it is a delegate-valued member.
            // The result is true only when a source is selected whose Parent offers that delegate.
            // A null source or a null Parent gives false through the null-conditional chain.
            return AdcpDataSource?.Parent?.CreateConfigurationContext != null;
        }

        protected override void OnActivate()
        {
            // Reloading before base.OnActivate throws away unsaved edits from an earlier showing,
            // so each activation starts from the current settings.
            UpdateFromModel();

            base.OnActivate();
        }

        public virtual void UpdateFromModel()
        {
            // Copies settings into localConfig first. The children then revert, and only after
            // that are the Ids in settings turned into source objects.
            localConfig.UpdateFrom(settings);
            WarningLimitsViewModel.RevertChanges();
            FileControlViewModel.RevertChanges();
            BinControlSettingsViewModel.RevertChanges();

            // Each lookup matches the Id stored in settings against the service's current list.
            // For example, if the stored heading Id belongs to a source the service no longer
            // lists, FirstOrDefault finds nothing and None is selected. The setter then writes
            // None's Id into localConfig in place of the stored one.
            AdcpDataSource = AdcpDataSources.FirstOrDefault(i => i.Id == settings.AdcpDataSource) ?? DataSource<AdcpProfileSectionObservation>.None;
            HeadingDataSource = HeadingDataSources.FirstOrDefault(i => i.Id == settings.HeadingDataSource) ?? DataSource<HeadingObservation>.None;
            ElevationDataSource = ElevationDataSources.FirstOrDefault(i => i.Id == settings.ElevationDataSource) ?? DataSource<ElevationObservation>.None;
            Geographic2DDataSource = Geographic2DDataSources.FirstOrDefault(i => i.Id == settings.Geographic2DDataSource) ?? DataSource<Geographic2DObservation>.None;
            VelocityHorizontalDataSource = VelocityHorizontalDataSources.FirstOrDefault(s => s.Id == settings.VelocityHorizontalDataSource) ?? DataSource<VelocityHorizontalObservation>.None;
            TemperatureDataSource = TemperatureDataSources.FirstOrDefault(s => s.Id == settings.TemperatureDataSource) ?? DataSource<TemperatureObservation>.None;
            // Looked up in ElevationDataSources, since seabed elevation uses the same
            // ElevationObservation sources as ElevationDataSource.
            SeabedElevationDataSource = ElevationDataSources.FirstOrDefault(s => s.Id == settings.SeabedElevationDataSource) ?? DataSource<ElevationObservation>.None;
            
            // Refresh raises change notification for every property. This covers the
            // auto-properties and the values that localConfig.UpdateFrom changed without
            // notifying.
            Refresh();
        }
        public override bool HasChanges()
        {
            // True if the working copy differs from settings by ProfilerSettings.Equals, or if any
            // child view model reports its own changes.
            return (!localConfig.Equals(settings) || FileControlViewModel.HasChanges()
                || WarningLimitsViewModel.HasChanges() || BinControlSettingsViewModel.HasChanges());
        }

        public override void SaveChanges()
        {
            // The children save first. Then localConfig is copied into settings as a whole, and
            // NotifyConfigChanged comes last, so listeners only see the finished state.
            FileControlViewModel.SaveChanges();
            WarningLimitsViewModel.SaveChanges();
            BinControlSettingsViewModel.SaveChanges();
            settings.UpdateFrom(localConfig);
            settings.NotifyConfigChanged();
        }

        public override void RevertChanges()
        {
            // A revert is a full reload from settings, the same work that runs on every
            // activation.
            UpdateFromModel();
        }
    }
}
