/*
 * Shows observed, corrected and delta pitch and roll for one PitchRollSource as formatted strings,
 * and plots corrected pitch and roll against UTC time from the shared observation buffer. The
 * display strings start as "--" and are replaced each time UpdateData finds a current observation.
 * Plotting starts in whatever state the source's PlotCalcView holds.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System.Collections.Generic;

namespace ElleVo.Calculations.ViewModels
{
    public class StatusPitchRollSourceViewModel : StatusObservationSourceViewModel<PitchRollObservation>
    {
        private string observedPitch;
        private string correctedPitch;
        private string deltaPitch;
        private string observedRoll;
        private string correctedRoll;
        private string deltaRoll;

        public StatusPitchRollSourceViewModel(PitchRollSource observationSource)
            : base(observationSource)
        {
            observedPitch = "--";
            correctedPitch = "--";
            deltaPitch = "--";

            observedRoll = "--";
            correctedRoll = "--";
            deltaRoll = "--";

            // Both series read from the same buffer and differ only in their Y property path; they
            // share the source name as their title.
            TimeSeries = new List<SeriesViewModel>()
            {
                new ObservationSeriesViewModel<PitchRollObservation>(ObservationBuffer) {YPath = "Pitch.DecimalDegrees", XPath = "UtcTime", SeriesTitle=observationSource.Name },
                new ObservationSeriesViewModel<PitchRollObservation>(ObservationBuffer) {YPath = "Roll.DecimalDegrees", XPath = "UtcTime", SeriesTitle=observationSource.Name },
            };           

            // Plot is set after TimeSeries exists, so OnPlotChanged and the NewObservation
            // subscription see the finished series list. A false value returns early in the setter
            // because plot already starts false.
            Plot = observationSource.PlotCalcView;
        }

        /// <summary>
        /// The constructor only accepts a PitchRollSource, so for instances built through it this
        /// conversion does not yield null.
        /// </summary>
        public PitchRollSource PitchRollSource => ObservationSource as PitchRollSource;

        /// <summary>
        /// These setters raise PropertyChanged on every write, so each UpdateData call notifies all
        /// six strings even when the text is unchanged.
        /// </summary>
        public string ObservedPitch
        {
            get { return observedPitch; }
            set
            {
                observedPitch = value;
                RaisePropertyChanged(nameof(ObservedPitch));
            }
        }

        public string CorrectedPitch
        {
            get { return correctedPitch; }
            set
            {
                correctedPitch = value;
                RaisePropertyChanged(nameof(CorrectedPitch));
            }
        }

        public string DeltaPitch
        {
            get { return deltaPitch; }
            set
            {
                deltaPitch = value;
                RaisePropertyChanged(nameof(DeltaPitch));
            }
        }

        public string ObservedRoll
        {
            get { return observedRoll; }
            set
            {
                observedRoll = value;
                RaisePropertyChanged(nameof(ObservedRoll));
            }
        }

        public string CorrectedRoll
        {
            get { return correctedRoll; }
            set
            {
                correctedRoll = value;
                RaisePropertyChanged(nameof(CorrectedRoll));
            }
        }

        public string DeltaRoll
        {
            get { return deltaRoll; }
            set
            {
                deltaRoll = value;
                RaisePropertyChanged(nameof(DeltaRoll));
            }
        }

        protected override void UpdateData()
        {
            // With no current observation the method returns early, and the previous strings, or
            // the initial "--", stay on screen.
            var current = PitchRollSource.CurrentObservation;

            if (current == null)
                return;

            Age = current.Observed.Age.ToAgeSecondsString(1);

            ObservedPitch = current.Observed.Pitch.ToString(Angle.DefaultDisplayFormat);
            ObservedRoll = current.Observed.Roll.ToString(Angle.DefaultDisplayFormat);

            CorrectedPitch = current.Corrected.Pitch.ToString(Angle.DefaultDisplayFormat);
            CorrectedRoll = current.Corrected.Roll.ToString(Angle.DefaultDisplayFormat);

            // The deltas come from the source itself, not from subtracting the observed and
            // corrected values here.
            DeltaPitch = PitchRollSource.DeltaPitch.ToString(Angle.DefaultDisplayFormat);
            DeltaRoll = PitchRollSource.DeltaRoll.ToString(Angle.DefaultDisplayFormat);

            base.UpdateData();
        }
    }
}
