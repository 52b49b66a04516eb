/*
 * Edits a HorizontalKalmanFilterCalculationAdapter in a tabbed dialog, read-only for
 * non-administrators. The KalmanFilterCalculationAdapter setter copies the adapter's filter
 * settings into buffer fields and builds one sub-editor for each of its five data providers; the
 * view binds to the buffers and to those editors. HasChanges compares every buffer against the
 * adapter and asks each editor for CanSave, SaveChanges writes the buffers back and then resets
 * the filter and raises a config change, and RevertChanges copies adapter values back. Two values
 * are held in linked pairs: the update interval as a TimeSpan and as whole hertz, and each error
 * multiplier as a double and as integer hundredths.
 */
using System;
using System.Windows.Input;
using ElleVo.Framework;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Calculations.Models;

namespace ElleVo.Calculations.ViewModels
{
    public class EditKalmanFilterCalculationAdapterViewModel : SaveableScreen
    {
        #region Fields

        /// <summary>
        /// The adapter being edited; every buffer below is loaded from it and compared against it.
        /// </summary>
        private HorizontalKalmanFilterCalculationAdapter kalmanFilterCalculationAdapter;

        private string name;
        /// <summary>
        /// Buffer for the adapter's EnableFilter; HasChanges includes it, and SaveChanges writes it
        /// only when it differs.
        /// </summary>
        private bool enableFilter;
        /// <summary>
        /// intervalHz is truncated to whole hertz when derived from the interval, so an interval of
        /// 0.3 s is held as 3 Hz.
        /// </summary>
        private TimeSpan updateInterval;
        private int intervalHz;
        /// <summary>
        /// Exact multiplier and its integer-hundredths form; HasChanges compares the exact value
        /// and SaveChanges writes it, while the scaled one only feeds it.
        /// </summary>
        private double kalmanPositionErrorMultiplier;
        private int kalmanPositionErrorMultiplierScaled;
        private double kalmanVelocityErrorMultiplier;

        /// <summary>
        /// Backs KalmanVelocityErrorMultiplierScaled, in hundredths like the position pair above.
        /// </summary>
        private int kalmanGainVelocityErrorMultiplierScaled;

        /// <summary>
        /// Buffer for the adapter's KalmanPSD; it is compared with exact equality and written back
        /// on every save.
        /// </summary>
        private double kalmanPsd;

        /// <summary>
        /// Innovation-rejection and accuracy buffers; SaveChanges writes all of them back without
        /// comparing.
        /// </summary>
        private bool enableInnovationFilter;
        private double rejectionLevel;
        private bool customAccuracy;
        private bool customSpeedAccuracy;
        private Length positionAccuracy;
        private Speed velocityAccuracy;                  

        /// <summary>
        /// Taken from the administrator check on load, and copied into each sub-editor when that
        /// editor is built.
        /// </summary>
        private bool isReadOnly;
        private bool geo2DTabIsSelected;
        private bool velHorTabIsSelected;
        private bool elevTabIsSelected;
        private bool hdgTabIsSelected;
        private bool prTabIsSelected;

        /// <summary>
        /// Cache for ResetKalmanFilterCommand, so the binding gets the same command instance every
        /// time.
        /// </summary>
        private RelayCommand tempCommand;

      #endregion

        /// <summary>
        /// All loading happens in the KalmanFilterCalculationAdapter setter.
        /// </summary>
        public EditKalmanFilterCalculationAdapterViewModel(HorizontalKalmanFilterCalculationAdapter kalmanFilterCalculationAdapter, DialogButtons buttons) : base(buttons)
        {
            KalmanFilterCalculationAdapter = kalmanFilterCalculationAdapter;
        }

        public HorizontalKalmanFilterCalculationAdapter KalmanFilterCalculationAdapter
        {
            get => kalmanFilterCalculationAdapter;
            // Public setter: assigning a new adapter reloads every buffer, rebuilds the
            // sub-editors and selects the Geo 2D tab.
            set
            {
                kalmanFilterCalculationAdapter = value;
                // Must come before the sub-editors are built, since each reads isReadOnly once;
                // the IsReadOnly setter does not forward later changes to the editors.
                IsReadOnly = !Security.IsAdministrator;

                Name = kalmanFilterCalculationAdapter.Name;
                // Assigning through the property also derives IntervalHz and raises its
                // notifications, provided the value differs from the current one.
                UpdateInterval = TimeSpan.FromTicks(kalmanFilterCalculationAdapter.UpdateInterval.Ticks);
                EnableFilter = kalmanFilterCalculationAdapter.EnableFilter;                

                KalmanPsd = kalmanFilterCalculationAdapter.KalmanPSD;                
                EnableInnovationFilter = kalmanFilterCalculationAdapter.EnableInnovationRejection;
                RejectionLevel = kalmanFilterCalculationAdapter.InnovationRejectionLevel;
                CustomAccuracy = kalmanFilterCalculationAdapter.CustomAccuracy;
                CustomSpeedAccuracy = kalmanFilterCalculationAdapter.CustomSpeedAccuracy;
                PositionAccuracy = kalmanFilterCalculationAdapter.PositionAccuracy;
                VelocityAccuracy = kalmanFilterCalculationAdapter.VelocityAccuracy;

				// Order matters here. The scaled setter first sets the multiplier to the truncated
				// hundredths value, and then the next line puts back the exact value without a
				// notification. For 1.234, the scaled value becomes 123, the property is briefly
				// 1.23, and the field ends at 1.234, so HasChanges does not report a change just
				// from loading.
				KalmanPositionErrorMultiplierScaled = (int)(kalmanFilterCalculationAdapter.KalmanPositionErrorMultiplier * 100);
                kalmanPositionErrorMultiplier = kalmanFilterCalculationAdapter.KalmanPositionErrorMultiplier;

                // Same two-step load for the velocity multiplier; a value below 0.01, such as
                // 0.005, truncates to 0 hundredths while the field keeps 0.005.
                KalmanVelocityErrorMultiplierScaled = (int)(kalmanFilterCalculationAdapter.KalmanVelocityErrorMultiplier * 100);
                kalmanVelocityErrorMultiplier = kalmanFilterCalculationAdapter.KalmanVelocityErrorMultiplier;

                EditGeographic2DProviderViewModel = new EditGeographic2DProviderViewModel(kalmanFilterCalculationAdapter.Geographic2DDataProvider) { IsReadOnly = isReadOnly };
                // The velocity editor gets null as its second argument, while the elevation editor
                // gets the adapter itself.
                EditVelocityHorizontalProviderViewModel = new EditVelocityHorizontalProviderViewModel(kalmanFilterCalculationAdapter.VelocityHorizontalDataProvider, null) { IsReadOnly = isReadOnly };
                EditElevationProviderViewModel = new EditElevationProviderViewModel(kalmanFilterCalculationAdapter.ElevationDataProvider, kalmanFilterCalculationAdapter) { IsReadOnly = isReadOnly };
                EditHeadingProviderViewModel = new EditHeadingProviderViewModel(kalmanFilterCalculationAdapter.HeadingDataProvider) { IsReadOnly = isReadOnly };
                EditPitchRollProviderViewModel = new EditPitchRollProviderViewModel(kalmanFilterCalculationAdapter.PitchRollDataProvider) { IsReadOnly = isReadOnly };
                // Always selects Geo 2D on load; the other tab flags are left as they were.
                Geo2DTabIsSelected = true;
            }
        }


        public string Name
        {
            get => name;
            set
            {
                if (value != name)
                {
                    name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }

        public bool EnableFilter
        {
            get => enableFilter;
            set
            {
                enableFilter = value;
                NotifyOfPropertyChange(() => EnableFilter);
            }
        }

        /// <summary>
        /// Changing the interval recomputes whole hertz by truncation: 0.25 s gives 1 / 0.25 = 4
        /// Hz, while 0.3 s gives 3.33, stored as 3 Hz.
        /// </summary>
        public TimeSpan UpdateInterval
        {
            get => updateInterval;
            set
            {
                if (updateInterval != value)
                {
                    updateInterval = value;
                    intervalHz = (int)(1 / updateInterval.TotalSeconds);
                    NotifyOfPropertyChange(() => IntervalHz);
                    NotifyOfPropertyChange(() => IntervalHzDescription);
                    NotifyOfPropertyChange(() => UpdateInterval);
                }
            }
        }

        /// <summary>
        /// Setting hertz works out the interval again, for example 4 Hz gives 0.25 s. Each setter
        /// writes the other's field directly, so neither calls the other. A
        /// value of 0 gives a division by zero that produces infinity.
        /// </summary>
        public int IntervalHz
        {
            get => intervalHz;
            set
            {
                if (intervalHz != value)
                {
                    intervalHz = value;
                    // Setting 3 Hz gives an interval of one third of a second, and intervalHz
                    // keeps the 3 that was set rather than recomputing it from the interval.
                    updateInterval = TimeSpan.FromSeconds(1.0 / intervalHz);
                    NotifyOfPropertyChange(() => UpdateInterval);
                    NotifyOfPropertyChange(() => IntervalHz);
                    NotifyOfPropertyChange(() => IntervalHzDescription);
                }
            }
        }

        /// <summary>
        /// Setting the exact multiplier leaves the scaled hundredths value as it is and raises no
        /// change for KalmanPositionErrorMultiplierString.
        /// </summary>
        public double KalmanPositionErrorMultiplier
        {
            get => kalmanPositionErrorMultiplier;
            set
            {
                if (kalmanPositionErrorMultiplier != value)
                {
                    kalmanPositionErrorMultiplier = value;
                    NotifyOfPropertyChange(() => KalmanPositionErrorMultiplier);
                }
            }
        }

        /// <summary>
        /// Integer hundredths for the view; each change writes the exact multiplier, so 150 becomes
        /// 1.5 and the string shows 1.500.
        /// </summary>
        public int KalmanPositionErrorMultiplierScaled
        {
            get => kalmanPositionErrorMultiplierScaled;
            set
            {
                if (kalmanPositionErrorMultiplierScaled != value)
                {
                    kalmanPositionErrorMultiplierScaled = value;
					// Goes through the property, so KalmanPositionErrorMultiplier notifies as
					// well; 100.0 forces floating-point division, since integer division would
					// drop the fraction.
					KalmanPositionErrorMultiplier = kalmanPositionErrorMultiplierScaled / 100.0;
					NotifyOfPropertyChange(() => KalmanPositionErrorMultiplierString);
                    NotifyOfPropertyChange(() => KalmanPositionErrorMultiplierScaled);
                }
            }
        }

        /// <summary>
        /// Formats the exact field, not the hundredths, so a loaded 1.234 shows as 1.234 while the
        /// scaled value is 123.
        /// </summary>
        public string KalmanPositionErrorMultiplierString => kalmanPositionErrorMultiplier.ToString("0.000");

        /// <summary>
        /// Same as the position multiplier: a direct set does not touch the scaled value or its
        /// string.
        /// </summary>
        public double KalmanVelocityErrorMultiplier
        {
            get => kalmanVelocityErrorMultiplier;

            set
            {
                if (kalmanVelocityErrorMultiplier != value)
                {
                    kalmanVelocityErrorMultiplier = value;
                    NotifyOfPropertyChange(() => KalmanVelocityErrorMultiplier);
                }
            }
        }

        /// <summary>
        /// Same hundredths scheme as KalmanPositionErrorMultiplierScaled, writing
        /// KalmanVelocityErrorMultiplier.
        /// </summary>
        public int KalmanVelocityErrorMultiplierScaled
        {
            get => kalmanGainVelocityErrorMultiplierScaled;
            set
            {
                if (kalmanGainVelocityErrorMultiplierScaled != value)
                {
                    kalmanGainVelocityErrorMultiplierScaled = value;
                    KalmanVelocityErrorMultiplier = kalmanGainVelocityErrorMultiplierScaled / 100.0;
                    NotifyOfPropertyChange(() => KalmanVelocityErrorMultiplierString);
                    NotifyOfPropertyChange(() => KalmanVelocityErrorMultiplierScaled);
                }
            }
        }

        /// <summary>
        /// This setter and the flag, level and accuracy setters below have no equality guard, so
        /// each assignment notifies even when the value is unchanged; RevertChanges assigns them
        /// all every time.
        /// </summary>
        public double KalmanPsd
        {
            get => kalmanPsd;

            set
            {
                kalmanPsd = value;
                NotifyOfPropertyChange(() => KalmanPsd);
            }
        }

        public bool EnableInnovationFilter
        {
            get => enableInnovationFilter;
            set
            {
                enableInnovationFilter = value;
                NotifyOfPropertyChange(() => EnableInnovationFilter);
            }
        }

        public double RejectionLevel
        {
            get => rejectionLevel;
            set
            {
                rejectionLevel = value;
                NotifyOfPropertyChange(() => RejectionLevel);
            }
        }

        /// <summary>
        /// The two custom flags and the accuracy values below are written back together in
        /// SaveChanges, whichever of them changed.
        /// </summary>
        public bool CustomAccuracy
        {
            get => customAccuracy;
            set
            {
                customAccuracy = value;
                NotifyOfPropertyChange(() => CustomAccuracy);
            }
        }

        public bool CustomSpeedAccuracy
        {
            get => customSpeedAccuracy;
            set
            {
                customSpeedAccuracy = value;
                NotifyOfPropertyChange(() => CustomSpeedAccuracy);
            }
        }

        public Length PositionAccuracy
        {
            get => positionAccuracy;

            set
            {
                positionAccuracy = value;
                NotifyOfPropertyChange(() => PositionAccuracy);
            }
        }

        public Speed VelocityAccuracy
        {
            get => velocityAccuracy;

            set
            {
                velocityAccuracy = value;
                NotifyOfPropertyChange(() => VelocityAccuracy);
            }
        }

        /// <summary>
        /// Three-decimal text of the exact velocity multiplier, raised by the scaled setter.
        /// </summary>
        public string KalmanVelocityErrorMultiplierString => kalmanVelocityErrorMultiplier.ToString("0.000");

        /// <summary>
        /// Shows the stored whole-hertz value, for example "4 Hz"; both interval setters notify it.
        /// </summary>
        public string IntervalHzDescription => $"{IntervalHz} Hz";

        #region IsReadonly
        /// <summary>
        /// Change-guarded; also raises IsEnabled, which is its negation.
        /// </summary>
        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                if (value != isReadOnly)
                {
                    isReadOnly = value;
                    NotifyOfPropertyChange(() => IsReadOnly);
                    NotifyOfPropertyChange(() => IsEnabled);
                }
            }
        }

        public bool IsEnabled => !isReadOnly;

        #endregion      

        #region Geographic 2D Tab

        /// <summary>
        /// Tab flags bound to the tab control; loading sets Geo 2D, and RevertChanges selects it
        /// again when no tab flag is set.
        /// </summary>
        public bool Geo2DTabIsSelected
        {
            get => geo2DTabIsSelected;
            set
            {
                if (value != geo2DTabIsSelected)
                {
                    geo2DTabIsSelected = value;
                    NotifyOfPropertyChange(() => Geo2DTabIsSelected);
                }
            }
        }

        public EditGeographic2DProviderViewModel EditGeographic2DProviderViewModel { get; protected set; }

        #endregion

        #region Velocity Tab

        public EditVelocityHorizontalProviderViewModel EditVelocityHorizontalProviderViewModel { get; protected set; }
        public bool VelHorTabIsSelected
        {
            get { return velHorTabIsSelected; }
            set
            {
                if (value != velHorTabIsSelected)
                {
                    velHorTabIsSelected = value;                    
                    NotifyOfPropertyChange(() => VelHorTabIsSelected);
                }
            }
        }

        #endregion

        #region Elevation Tab
        public bool ElevTabIsSelected
        {
            get { return elevTabIsSelected; }
            set
            {
                if (value != elevTabIsSelected)
                {
                    elevTabIsSelected = value;                    
                    NotifyOfPropertyChange(() => ElevTabIsSelected);
                }
            }
        }

        public EditElevationProviderViewModel EditElevationProviderViewModel { get; protected set; }

        #endregion

        #region Heading Tab

        public bool HdgTabIsSelected
        {
            get { return hdgTabIsSelected; }
            set
            {
                if (value != hdgTabIsSelected)
                {
                    hdgTabIsSelected = value;                    
                    NotifyOfPropertyChange(() => HdgTabIsSelected);
                }
            }
        }

        public EditHeadingProviderViewModel EditHeadingProviderViewModel { get; protected set; }

        #endregion

        #region Pitch/Roll Tab

        public bool PRTabIsSelected
        {
            get { return prTabIsSelected; }
            set
            {
                if (value != prTabIsSelected)
                {
                    prTabIsSelected = value;                    
                    NotifyOfPropertyChange(() => PRTabIsSelected);
                }
            }
        }

        public EditPitchRollProviderViewModel EditPitchRollProviderViewModel { get; protected set; }

        #endregion

        /// <summary>
        /// Built once, on first read. Running it resets the adapter's filter right away,
        /// independent of SaveChanges and of any unsaved edits.
        /// </summary>
        public ICommand ResetKalmanFilterCommand =>
            tempCommand ?? (tempCommand = new RelayCommand(param =>
            {
                this.ResetKalmanFilter();
            }
, (param) => this.CanResetKalmanFilter()));
        private void ResetKalmanFilter()
        {
			kalmanFilterCalculationAdapter.Reset();
        }

        /// <summary>
        /// Always true, so the reset command is always enabled.
        /// </summary>
        public bool CanResetKalmanFilter()
        {

            return true;
        }


        #region IEditableViewModel Implementation
        /// <summary>
        /// Compares every buffer with the adapter using exact equality and counts any sub-editor
        /// that reports CanSave. IntervalHz is not compared on its own, because UpdateInterval
        /// already carries the rate, and the scaled multipliers are not compared either, because
        /// they only feed the exact ones.
        /// </summary>
        public override bool HasChanges()
        {
            return kalmanFilterCalculationAdapter.Name != Name ||
                    kalmanFilterCalculationAdapter.UpdateInterval != UpdateInterval ||
                    kalmanFilterCalculationAdapter.KalmanPositionErrorMultiplier != KalmanPositionErrorMultiplier ||
                    kalmanFilterCalculationAdapter.KalmanVelocityErrorMultiplier != KalmanVelocityErrorMultiplier ||
                    CustomSpeedAccuracy != kalmanFilterCalculationAdapter.CustomSpeedAccuracy ||
                    CustomAccuracy != kalmanFilterCalculationAdapter.CustomAccuracy ||
                    PositionAccuracy != kalmanFilterCalculationAdapter.PositionAccuracy ||
                    VelocityAccuracy != kalmanFilterCalculationAdapter.VelocityAccuracy ||
                    EditGeographic2DProviderViewModel.CanSave ||
                    EditVelocityHorizontalProviderViewModel.CanSave ||
                    EditElevationProviderViewModel.CanSave ||
                    EditHeadingProviderViewModel.CanSave ||
                    KalmanPsd != kalmanFilterCalculationAdapter.KalmanPSD ||                    
                    RejectionLevel != kalmanFilterCalculationAdapter.InnovationRejectionLevel ||
                    EnableInnovationFilter != kalmanFilterCalculationAdapter.EnableInnovationRejection ||
                    EditPitchRollProviderViewModel.CanSave ||
                    kalmanFilterCalculationAdapter.EnableFilter != EnableFilter;
        }


        /// <summary>
        /// Copies the buffers back, then saves only the sub-editors that report CanSave. The reset
        /// and the config change come last, after every setting and provider has been written, and
        /// they run on every call.
        /// </summary>
        public override void SaveChanges()
        {
            if (kalmanFilterCalculationAdapter.Name != Name)
                kalmanFilterCalculationAdapter.Name = Name;

            if (kalmanFilterCalculationAdapter.UpdateInterval != UpdateInterval)
                kalmanFilterCalculationAdapter.UpdateInterval = new TimeSpan(updateInterval.Ticks);

            if (kalmanFilterCalculationAdapter.KalmanPositionErrorMultiplier != KalmanPositionErrorMultiplier)
                kalmanFilterCalculationAdapter.KalmanPositionErrorMultiplier = KalmanPositionErrorMultiplier;

            if (kalmanFilterCalculationAdapter.KalmanVelocityErrorMultiplier != KalmanVelocityErrorMultiplier)
                kalmanFilterCalculationAdapter.KalmanVelocityErrorMultiplier = KalmanVelocityErrorMultiplier;

            if (EnableFilter != kalmanFilterCalculationAdapter.EnableFilter)
                kalmanFilterCalculationAdapter.EnableFilter = EnableFilter;

            // These values are assigned without a difference check.
            kalmanFilterCalculationAdapter.KalmanPSD = KalmanPsd;            
            kalmanFilterCalculationAdapter.EnableInnovationRejection = EnableInnovationFilter;
            kalmanFilterCalculationAdapter.InnovationRejectionLevel = RejectionLevel;
            kalmanFilterCalculationAdapter.CustomSpeedAccuracy = CustomSpeedAccuracy;
            kalmanFilterCalculationAdapter.CustomAccuracy = CustomAccuracy;
            kalmanFilterCalculationAdapter.PositionAccuracy = PositionAccuracy;
            kalmanFilterCalculationAdapter.VelocityAccuracy = VelocityAccuracy;

            if (EditGeographic2DProviderViewModel.CanSave)
                EditGeographic2DProviderViewModel.Save();

            if (EditVelocityHorizontalProviderViewModel.CanSave)
                EditVelocityHorizontalProviderViewModel.Save();

            if (EditElevationProviderViewModel.CanSave)
                EditElevationProviderViewModel.Save();

            if (EditHeadingProviderViewModel.CanSave)
                EditHeadingProviderViewModel.Save();

            if (EditPitchRollProviderViewModel.CanSave)
                EditPitchRollProviderViewModel.Save();

			
			// Resets the filter state once the new settings are in place; NotifyConfigChanged then
			// announces the change.
			kalmanFilterCalculationAdapter.Reset();
			
			kalmanFilterCalculationAdapter.NotifyConfigChanged();
        }

        /// <summary>
        /// Restores each buffer from the adapter and reverts only the sub-editors that report
        /// unsaved changes.
        /// </summary>
        public override void RevertChanges()
        {
            if (Name != kalmanFilterCalculationAdapter.Name)
                Name = kalmanFilterCalculationAdapter.Name;

            if (kalmanFilterCalculationAdapter.UpdateInterval != UpdateInterval)
                UpdateInterval = new TimeSpan(kalmanFilterCalculationAdapter.UpdateInterval.Ticks);

            if (kalmanFilterCalculationAdapter.KalmanPositionErrorMultiplier != KalmanPositionErrorMultiplier)
                KalmanPositionErrorMultiplier = kalmanFilterCalculationAdapter.KalmanPositionErrorMultiplier;

            if (kalmanFilterCalculationAdapter.KalmanVelocityErrorMultiplier != KalmanVelocityErrorMultiplier)
                KalmanVelocityErrorMultiplier = kalmanFilterCalculationAdapter.KalmanVelocityErrorMultiplier;

            if (EnableFilter != kalmanFilterCalculationAdapter.EnableFilter)
                EnableFilter = kalmanFilterCalculationAdapter.EnableFilter;

            KalmanPsd = kalmanFilterCalculationAdapter.KalmanPSD;            
            EnableInnovationFilter = kalmanFilterCalculationAdapter.EnableInnovationRejection;
            RejectionLevel = kalmanFilterCalculationAdapter.InnovationRejectionLevel;
            CustomSpeedAccuracy = kalmanFilterCalculationAdapter.CustomSpeedAccuracy;
            CustomAccuracy = kalmanFilterCalculationAdapter.CustomAccuracy;
            PositionAccuracy = kalmanFilterCalculationAdapter.PositionAccuracy;
            VelocityAccuracy = kalmanFilterCalculationAdapter.VelocityAccuracy;

            if (EditGeographic2DProviderViewModel.CanSave)
                EditGeographic2DProviderViewModel.Revert();

            if (EditVelocityHorizontalProviderViewModel.CanSave)
                EditVelocityHorizontalProviderViewModel.Revert();

            if (EditElevationProviderViewModel.CanSave)
                EditElevationProviderViewModel.Revert();

            if (EditHeadingProviderViewModel.CanSave)
                EditHeadingProviderViewModel.Revert();

            if (EditPitchRollProviderViewModel.CanSave)
                EditPitchRollProviderViewModel.Revert();

            // If no tab flag is left set, Geo 2D becomes the selected tab.
            if (!Geo2DTabIsSelected && !ElevTabIsSelected && !VelHorTabIsSelected && !HdgTabIsSelected && !PRTabIsSelected)
                Geo2DTabIsSelected = true;
        }

        #endregion
    }
}
