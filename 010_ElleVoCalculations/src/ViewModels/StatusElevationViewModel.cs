/*
 * Elevation status view models: a thin provider wrapper, and a per-source view model that formats
 * the source's current observed and corrected elevation and their difference as display strings.
 * The source view model also plots elevation over UTC time from the base class's observation
 * buffer. UpdateData reads the current observation, fills the strings, then hands on to the base
 * update.
 */
using System.Collections.Generic;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Calculations.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.Calculations.ViewModels
{
    public class StatusElevationProviderViewModel : StatusObservationProviderViewModel<ElevationObservation>
    {
        public StatusElevationProviderViewModel(ObservationProvider<ElevationObservation> observationProvider) : base(observationProvider)
        {
        }
    }

    public class StatusElevationSourceViewModel : StatusObservationSourceViewModel<ElevationObservation>
    {
        private string observedElevation;
        private string correctedElevation;
        private string deltaElevation;

        public StatusElevationSourceViewModel(ElevationSource observationSource) : base(observationSource)
        {
            // '--' is shown in all three fields until the first observation arrives, since
            // UpdateData leaves them untouched while there is none.
            this.observedElevation = "--";
            this.correctedElevation = "--";
            this.deltaElevation = "--";

            this.TimeSeries = new List<SeriesViewModel>(new SeriesViewModel[]
            {
                new ObservationSeriesViewModel<ElevationObservation>(this.ObservationBuffer)
                {
                    // Property paths the chart uses to read each buffered observation: Y is the
                    // numeric value inside the Elevation property, X is the UTC time.
                    YPath = nameof(ElevationObservation.Elevation) + ".ElevationValue",
                    XPath = nameof(ElevationObservation.UtcTime),
                    SeriesTitle = ((IUniqueName)observationSource).Name
                },
            });

            this.Plot = observationSource.PlotCalcView;
        }

        public ElevationSource ElevationSource
        {
            get { return this.ObservationSource as ElevationSource; }
        }

        public string ObservedElevation
        {
            get { return this.observedElevation; }
            set
            {
                // This raises PropertyChanged on every assignment, even with the same text, unlike
                // the change-checked Name setter elsewhere.
                this.observedElevation = value;
                this.RaisePropertyChanged(nameof(this.ObservedElevation));
            }
        }

        public string CorrectedElevation
        {
            get { return this.correctedElevation; }
            set
            {
                this.correctedElevation = value;
                this.RaisePropertyChanged(nameof(this.CorrectedElevation));
            }
        }

        public string DeltaElevation
        {
            get { return this.deltaElevation; }
            set
            {
                this.deltaElevation = value;
                this.RaisePropertyChanged(nameof(this.DeltaElevation));
            }
        }

        protected override void UpdateData()
        {
            var current = this.ElevationSource.CurrentObservation;

            // With no current observation the method returns before base.UpdateData, so the last
            // shown values stay in place.
            if (current == null)
            {
                return;
            }

            this.Age = current.Observed.Age.ToAgeSecondsString(1);

            this.ObservedElevation = current.Observed.Elevation.ToString(Length.DisplayElevationFormat);
            this.CorrectedElevation = current.Corrected.Elevation.ToString(Length.DisplayElevationFormat);
            // DeltaElevation comes from the source itself, not from the two formatted strings; all
            // three values use the same elevation display format.
            this.DeltaElevation = this.ElevationSource.DeltaElevation.ToString(Length.DisplayElevationFormat);

            base.UpdateData();
        }
    }
}
