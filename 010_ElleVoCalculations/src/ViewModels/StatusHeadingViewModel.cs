/*
 * Heading status view models: a provider wrapper that can carry a radial gauge view model, and a
 * per-source view model that turns the current observed and corrected heading and the source's
 * heading difference into display strings. The source view model plots heading in decimal degrees
 * against UTC time from the base observation buffer. Each UpdateData fills the strings from the
 * current observation before passing on to the base update.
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
    public class StatusHeadingProviderViewModel : StatusObservationProviderViewModel<HeadingObservation>
    {
        public StatusHeadingProviderViewModel(ObservationProvider<HeadingObservation> observationProvider) : base(observationProvider)
        {
        }

        /// <summary>
        /// Settable so a gauge can be attached after construction; nothing here creates it, so it
        /// stays null until assigned.
        /// </summary>
        public RadialGaugeViewModel HeadingGaugeViewModel { get; set; }
    }

    public class StatusHeadingSourceViewModel : StatusObservationSourceViewModel<HeadingObservation>
    {
        private string observedHeading;
        private string correctedHeading;
        private string deltaHeading;

        public StatusHeadingSourceViewModel(HeadingSource observationSource) : base(observationSource)
        {
            // Placeholders shown until UpdateData first finds a current observation.
            this.observedHeading = "--";
            this.correctedHeading = "--";
            this.deltaHeading = "--";

            this.TimeSeries = new List<SeriesViewModel>(new SeriesViewModel[]
            {
                new ObservationSeriesViewModel<HeadingObservation>(this.ObservationBuffer)
                {
                    // The chart reads the DecimalDegrees value of the Heading property as Y and
                    // the UTC time as X.
                    YPath = nameof(HeadingObservation.Heading) + ".DecimalDegrees",
                    XPath = nameof(HeadingObservation.UtcTime),
                    SeriesTitle = ((IUniqueName)observationSource).Name
                },
            });

            this.Plot = observationSource.PlotCalcView;
        }

        public HeadingSource HeadingSource
        {
            get { return this.ObservationSource as HeadingSource; }
        }

        public string ObservedHeading
        {
            get { return this.observedHeading; }
            set
            {
                this.observedHeading = value;
                this.RaisePropertyChanged(nameof(this.ObservedHeading));
            }
        }

        public string CorrectedHeading
        {
            get { return this.correctedHeading; }
            set
            {
                this.correctedHeading = value;
                this.RaisePropertyChanged(nameof(this.CorrectedHeading));
            }
        }

        public string DeltaHeading
        {
            get { return this.deltaHeading; }
            set
            {
                this.deltaHeading = value;
                this.RaisePropertyChanged(nameof(this.DeltaHeading));
            }
        }

        protected override void UpdateData()
        {
            var current = this.HeadingSource.CurrentObservation;

            // With no current observation, return early and skip base.UpdateData, keeping the
            // previous strings on screen.
            if (current == null)
            {
                return;
            }

            this.Age = current.Observed.Age.ToAgeSecondsString(1);

            // Observed, corrected and delta headings all use the default angle display format, so
            // the three read alike.
            this.ObservedHeading = current.Observed.Heading.ToString(Angle.DefaultDisplayFormat);
            this.CorrectedHeading = current.Corrected.Heading.ToString(Angle.DefaultDisplayFormat);
            this.DeltaHeading= this.HeadingSource.DeltaHeading.ToString(Angle.DefaultDisplayFormat);

            base.UpdateData();
        }
    }
}
