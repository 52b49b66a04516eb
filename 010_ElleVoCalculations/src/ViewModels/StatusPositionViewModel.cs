/*
 * Geographic 2D status view models: a provider wrapper, and a per-source view model that formats
 * observed and corrected latitude and longitude with their sigmas, plus the source's delta
 * distance and angle. Instead of a time plot, the source view model draws a scatter of delta
 * observations, with angle on X and distance on Y. These are fed from the source's DeltaDataSource
 * into a buffer of its own. Plot toggling subscribes or unsubscribes that feed and clears the
 * buffer when plotting stops. UpdateData refreshes the strings and recomputes point opacities, and
 * OnDispose drops the subscription.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Charts.Behaviors;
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
    public class StatusGeographic2DProviderViewModel : StatusObservationProviderViewModel<Geographic2DObservation>
    {
        public StatusGeographic2DProviderViewModel(ObservationProvider<Geographic2DObservation> observationProvider) : base(observationProvider)
        {
        }
    }

    public class StatusGeographic2DSourceViewModel : StatusObservationSourceViewModel<Geographic2DObservation>
    {
        /// <summary>
        /// Holds recent delta observations for the scatter series. It is kept apart from the base
        /// buffer because its items are DistanceAngleObservationEx, whose Opacity the marker
        /// template binds to.
        /// </summary>
        private readonly ObservableObservationBuffer<DistanceAngleObservationEx> deltaPositionBuffer;
        private string observedLatitude;
        private string correctedLatitude;
        private string observedLongitude;
        private string correctedLongitude;
        private string sigmaObservedLatitude;
        private string sigmaObservedLongitude;
        private string sigmaCorrectedLatitude;
        private string sigmaCorrectedLongitude;
        private string deltaDistance;
        private string deltaAngle;

        public StatusGeographic2DSourceViewModel(Geographic2DSource observationSource) : base(observationSource)
        {
            // Every display field starts as '--' and keeps it until UpdateData finds a current
            // observation.
            this.observedLatitude = "--";
            this.correctedLatitude = "--";
            this.sigmaObservedLatitude = "--";
            this.sigmaCorrectedLatitude = "--";

            this.observedLongitude = "--";
            this.correctedLongitude = "--";
            this.sigmaObservedLongitude = "--";
            this.sigmaCorrectedLongitude = "--";

            this.deltaDistance = "--";
            this.deltaAngle = "--";

            // Created with a one-second argument, then its BufferDuration is set from the shared
            // StatusObservationSourceViewModel.BufferDuration.
            this.deltaPositionBuffer = new ObservableObservationBuffer<DistanceAngleObservationEx>(TimeSpan.FromSeconds(1))
            {
                BufferDuration = StatusObservationSourceViewModel.BufferDuration,
            };

            this.TimeSeries = new List<SeriesViewModel>(new SeriesViewModel[]
            {
                new ObservationSeriesViewModel<DistanceAngleObservationEx>(this.deltaPositionBuffer)
                {
                    // Scatter with angle in decimal degrees on X, fixed to 0–360 in 45-degree
                    // steps, and distance from 0 upward on Y. Each marker is an ellipse filled
                    // with the series brush, with its opacity bound to the item's Opacity so
                    // UpdateOpacity in UpdateData can fade it.
                    SeriesType = SeriesType.Scatter,
                    SeriesTitle =((IUniqueName)observationSource).Name,
                    XPath = nameof(DistanceAngleObservationEx.Angle) + ".DecimalDegrees",
                    XMinimumValue = 0,
                    XMaximumValue = 360,
                    XInterval = 45,

                    YPath = nameof(DistanceAngleObservationEx.Distance) + ".DistanceValue",
                    YMinimumValue = 0,

                    Thickness = 0.5,
                    MarkerTemplate = DataTemplateFactory.CreateDataTemplate("<DataTemplate><Ellipse Stretch='Fill' HorizontalAlignment='Stretch' VerticalAlignment='Stretch' Fill='{Binding Series.ActualBrush}' Opacity='{Binding Item.Opacity}' MinWidth='10' MinHeight='10'/></DataTemplate>"),
                },
            });

            this.Plot = observationSource.PlotCalcView;
        }

        public Geographic2DSource Geographic2DSource
        {
            get { return this.ObservationSource as Geographic2DSource; }
        }

        public string ObservedLatitude
        {
            get { return this.observedLatitude; }
            set
            {
                // Raises PropertyChanged on each assignment, even when the text is unchanged; the
                // other setters here do the same.
                this.observedLatitude = value;
                this.RaisePropertyChanged(nameof(this.ObservedLatitude));
            }
        }

        public string CorrectedLatitude
        {
            get { return this.correctedLatitude; }
            set
            {
                this.correctedLatitude = value;
                this.RaisePropertyChanged(nameof(this.CorrectedLatitude));
            }
        }
        
        public string ObservedLongitude
        {
            get { return this.observedLongitude; }
            set
            {
                this.observedLongitude = value;
                this.RaisePropertyChanged(nameof(this.ObservedLongitude));
            }
        }

        public string CorrectedLongitude
        {
            get { return this.correctedLongitude; }
            set
            {
                this.correctedLongitude = value;
                this.RaisePropertyChanged(nameof(this.CorrectedLongitude));
            }
        }

        public string SigmaObservedLatitude
        {
            get { return this.sigmaObservedLatitude; }
            set
            {
                this.sigmaObservedLatitude = value;
                this.RaisePropertyChanged(nameof(this.SigmaObservedLatitude));
            }
        }

        public string SigmaObservedLongitude
        {
            get { return this.sigmaObservedLongitude; }
            set
            {
                this.sigmaObservedLongitude = value;
                this.RaisePropertyChanged(nameof(this.SigmaObservedLongitude));
            }
        }

        public string SigmaCorrectedLatitude
        {
            get { return this.sigmaCorrectedLatitude; }
            set
            {
                this.sigmaCorrectedLatitude = value;
                this.RaisePropertyChanged(nameof(this.SigmaCorrectedLatitude));
            }
        }

        public string SigmaCorrectedLongitude
        {
            get { return this.sigmaCorrectedLongitude; }
            set
            {
                this.sigmaCorrectedLongitude = value;
                this.RaisePropertyChanged(nameof(this.SigmaCorrectedLongitude));
            }
        }

        public string DeltaDistance
        {
            get { return this.deltaDistance; }
            set
            {
                this.deltaDistance = value;
                this.RaisePropertyChanged(nameof(this.DeltaDistance));
            }
        }

        public string DeltaAngle
        {
            get { return this.deltaAngle; }
            set
            {
                this.deltaAngle = value;
                this.RaisePropertyChanged(nameof(this.DeltaAngle));
            }
        }

        private void OnDeltaDataSourceObservation(object sender, ObservationEventArgs<DistanceAngleObservation> e)
        {
            // Null event args or a null observation are ignored; others are wrapped into the
            // extended type and added to the scatter buffer.
            if (e?.Observation != null)
            {
                this.deltaPositionBuffer.AddItem(DistanceAngleObservationEx.Create(e.Observation));
            }
        }

        protected override void OnPlotChanged()
        {
            // Delta observations are collected only while plotting is on. Turning it off detaches
            // the handler and empties the buffer, so stale points do not reappear when plotting
            // resumes.
            if (this.Plot)
            {
                this.Geographic2DSource.DeltaDataSource.NewObservation += this.OnDeltaDataSourceObservation;
            }
            else
            {
                this.Geographic2DSource.DeltaDataSource.NewObservation -= this.OnDeltaDataSourceObservation;

                this.deltaPositionBuffer.Clear();
            }

            base.OnPlotChanged();
        }

        protected override void UpdateData()
        {
            var current = this.Geographic2DSource.CurrentObservation;

            // Without a current observation nothing is updated, including the opacity pass, and
            // base.UpdateData is skipped.
            if (current == null)
            {
                return;
            }

            this.Age = current.Observed.Age.ToAgeSecondsString(1);

            // Latitude, longitude and their sigmas use their own ToString formatting, while delta
            // distance and angle use the display helpers.
            this.ObservedLatitude = current.Observed.Latitude.ToString();
            this.SigmaObservedLatitude = current.Observed.SigmaLatitude.ToString();

            this.CorrectedLatitude = current.Corrected.Latitude.ToString();
            this.SigmaCorrectedLatitude = current.Corrected.SigmaLatitude.ToString();

            this.ObservedLongitude = current.Observed.Longitude.ToString();
            this.SigmaObservedLongitude = current.Observed.SigmaLongitude.ToString();

            this.CorrectedLongitude = current.Corrected.Longitude.ToString();
            this.SigmaCorrectedLongitude = current.Corrected.SigmaLongitude.ToString();

            this.DeltaDistance = this.Geographic2DSource.DeltaDistance.ToDistanceString();
            this.DeltaAngle = this.Geographic2DSource.DeltaAngle.ToDisplayAngleString();

            // Every buffered point's opacity is recomputed on each update, with a third of the
            // buffer duration as the argument; a 60 s BufferDuration passes 20.
            foreach (var observation in this.deltaPositionBuffer.Items)
            {
                observation.UpdateOpacity(StatusObservationSourceViewModel.BufferDuration.TotalSeconds / 3); 
            }

            // base.UpdateData runs last, after all strings and opacities are set.
            base.UpdateData();
        }

        protected override void OnDispose()
        {
            // Removes the delta handler whether or not plotting is currently on, so a source that
            // outlives this view model no longer calls into it.
            this.Geographic2DSource.DeltaDataSource.NewObservation -= this.OnDeltaDataSourceObservation;

            base.OnDispose();
        }
    }
}
