/*
 * Shows observed, corrected and delta horizontal velocity components for one
 * VelocityHorizontalSource as speed strings, and offers X and Y series over the shared buffer
 * against UTC time. The strings read "--" until UpdateData sees a current observation. The
 * constructor leaves Plot untouched, so plotting starts off, whatever the source's PlotCalcView
 * holds, until something sets Plot.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System.Collections.Generic;

namespace ElleVo.Calculations.ViewModels
{
    public class StatusVelocityHorizontalSourceViewModel : StatusObservationSourceViewModel<VelocityHorizontalObservation>
    {
        private string observedVelocityX;
        private string observedVelocityY;
        private string correctedVelocityX;
        private string correctedVelocityY;
        private string deltaVelocityX;
        private string deltaVelocityY;

        public StatusVelocityHorizontalSourceViewModel(VelocityHorizontalSource observationSource)
            : base(observationSource)
        {
            observedVelocityX = "--";
            correctedVelocityX = "--";
            deltaVelocityX = "--";

            observedVelocityY = "--";
            correctedVelocityY = "--";
            deltaVelocityY = "--";

            // The two series plot the DisplayValue of each component and share the source name as
            // their title. They stay empty while Plot is false, because nothing is added to the
            // buffer then.
            TimeSeries = new List<SeriesViewModel>()
            {
                new ObservationSeriesViewModel<VelocityHorizontalObservation>(ObservationBuffer) {YPath = "VelocityX.DisplayValue", XPath = "UtcTime", SeriesTitle=observationSource.Name },
                new ObservationSeriesViewModel<VelocityHorizontalObservation>(ObservationBuffer) {YPath = "VelocityY.DisplayValue", XPath = "UtcTime", SeriesTitle=observationSource.Name },
            };
        }

        /// <summary>
        /// Not null for instances built here, because the constructor requires a
        /// VelocityHorizontalSource.
        /// </summary>
        public VelocityHorizontalSource VelocityHorizontalSource => ObservationSource as VelocityHorizontalSource;

        /// <summary>
        /// Each setter notifies on every write, so every UpdateData pass raises all six
        /// notifications.
        /// </summary>
        public string ObservedVelocityX
        {
            get { return observedVelocityX; }
            set
            {
                observedVelocityX = value;
                RaisePropertyChanged(nameof(ObservedVelocityX));
            }
        }

        public string ObservedVelocityY
        {
            get { return observedVelocityY; }
            set
            {
                observedVelocityY = value;
                RaisePropertyChanged(nameof(ObservedVelocityY));
            }
        }

        public string CorrectedVelocityX
        {
            get { return correctedVelocityX; }
            set
            {
                correctedVelocityX = value;
                RaisePropertyChanged(nameof(CorrectedVelocityX));
            }
        }

        public string CorrectedVelocityY
        {
            get { return correctedVelocityY; }
            set
            {
                correctedVelocityY = value;
                RaisePropertyChanged(nameof(CorrectedVelocityY));
            }
        }

        public string DeltaVelocityX
        {
            get { return deltaVelocityX; }
            set
            {
                deltaVelocityX = value;
                RaisePropertyChanged(nameof(DeltaVelocityX));
            }
        }

        public string DeltaVelocityY
        {
            get { return deltaVelocityY; }
            set
            {
                deltaVelocityY = value;
                RaisePropertyChanged(nameof(DeltaVelocityY));
            }
        }

        protected override void UpdateData()
        {
            // A null current observation skips the whole update, leaving Age and the velocity
            // strings at their last values.
            var current = VelocityHorizontalSource.CurrentObservation;

            if (current == null)
                return;

            // Age is taken from the observed half of the pair, not the corrected one.
            Age = current.Observed.Age.ToAgeSecondsString(1);

            ObservedVelocityX = current.Observed.VelocityX.ToSpeedDisplayString();
            CorrectedVelocityX = current.Corrected.VelocityX.ToSpeedDisplayString();
            // The delta values are read from the source rather than derived from the two values
            // above.
            DeltaVelocityX = VelocityHorizontalSource.DeltaVelocityX.ToSpeedDisplayString();

            ObservedVelocityY = current.Observed.VelocityY.ToSpeedDisplayString();
            CorrectedVelocityY = current.Corrected.VelocityY.ToSpeedDisplayString();
            DeltaVelocityY = VelocityHorizontalSource.DeltaVelocityY.ToSpeedDisplayString();

            // This reaches the empty base implementation, so it adds no further work.
            base.UpdateData();
        }
    }
}
