/*
 * Turns one observation property source into a time series and a live value readout. Each
 * NewObservation is wrapped with the source's observation-to-number conversion and added to a
 * time-limited buffer, which feeds a line series plotted against UTC time. Update reads the
 * source's current observation into the numeric, text and timestamp properties. OnConfigChanged
 * copies new settings onto the series and the brushes, and even onto the points already buffered.
 * GetBrush picks a warning or normal brush by comparing NumericValue with the configured Y limits.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using ElleVo.QcWidgets.Models;

namespace ElleVo.QcWidgets.ViewModels
{
    internal class TimeSeriesObservationSourceViewModel<T,TU> : ObservationPropertySourceViewModel<T, TU>, ITimeSeriesObservationSourceViewModel, ISeriesBrushProvider where T: Observation
    {
        /// <summary>
        /// The same object as ObservationPropertySourceTtu in the base; both names are used below.
        /// </summary>
        private readonly Models.ObservationPropertySource<T,TU> observationSourceTTU;
        private readonly ObservableObservationBuffer<ObservationValueExtractor<T>> observationBuffer;
        private string value;
        private double numericValue;
        private string timeStamp;
        /// <summary>
        /// Both limits start as NaN and are replaced by the source's Y minimum and maximum in the
        /// constructor and on each configuration change.
        /// </summary>
        private double minValue = double.NaN;
        private double maxValue = double.NaN;

        private Brush seriesBrush;
        private Brush highWarningBrush;
        private Brush lowWarningBrush;


        public TimeSeriesObservationSourceViewModel(Models.ObservationPropertySource<T,TU> observationSource) : base(observationSource)
        {
            observationSourceTTU = observationSource;
            observationBuffer = new ObservableObservationBuffer<ObservationValueExtractor<T>>(observationSource.UpdateInterval)
            {
                BufferDuration = DefaultBufferDuration
            };

            DisplayName = observationSource.DisplayName;
            highWarningBrush = new SolidColorBrush(ObservationPropertySourceTtu.HighWarningColor);
            lowWarningBrush = new SolidColorBrush(ObservationPropertySourceTtu.LowWarningColor);
            seriesBrush = new SolidColorBrush(ObservationPropertySourceTtu.Color);
            value = "--";
            timeStamp = "--";
            // Y reads each buffered item's computed Value and X reads its UtcTime in ticks, so the
            // time axis is measured in ticks; the Y axis title is the unit name from
            // FormatYAxisTitle.
            SeriesViewModel = new SeriesViewModel()
            {
                Source = observationBuffer.Items,
                SeriesType = SeriesType.LineSeries,
                SeriesTitle = observationSource.DisplayName,
                SeriesVisibility = observationSource.Plot ? Visibility.Visible : Visibility.Collapsed,
                Thickness = observationSource.Thickness,
                Brush = new SolidColorBrush(observationSource.Color),
                YMaximumValue = observationSource.YMaximumValue,
                YMinimumValue = observationSource.YMinimumValue,
                YPath = "Value",
                XPath = "UtcTime.Ticks", 
                YAxisTitle = FormatYAxisTitle(), 
                XAxisTitle = "Time",
                TrendLineType = observationSource.TrendLineType,
                TrendLineZIndex = observationSource.TrendLineZIndex,
                TrendLinePeriod = observationSource.TrendLinePeriod,
                TrendLineThickness = observationSource.TrendLineThickness,
                TrendLineBrush = new SolidColorBrush(observationSource.TrendLineColor),
            };
            // The chart's Y axis bounds double as the warning thresholds used by GetBrush.
            minValue = ObservationPropertySourceTtu.YMinimumValue;
            maxValue = ObservationPropertySourceTtu.YMaximumValue;
        }

        public TimeSpan BufferDuration { get => observationBuffer.BufferDuration; set => observationBuffer.BufferDuration = value; }

        public TimeSpan UpdateInterval { get => observationBuffer.UpdateInterval; set => observationBuffer.UpdateInterval = value; }

        public string Value
        {
            get => value;
            set
            {
                if (this.value == value)
                    return;
                this.value = value;
                NotifyOfPropertyChange(nameof(Value));
            }
        }

        public double NumericValue
        {
            get => numericValue;
            set
            {
                // With NaN the equality test is always false, so each assignment of NaN raises a
                // notification.
                if (numericValue == value)
                    return;
                numericValue = value;
                NotifyOfPropertyChange(nameof(NumericValue));
            }
        }

        public string TimeStamp
        {
            get => timeStamp;
            set
            {
                if (timeStamp == value)
                    return;
                timeStamp = value;
                NotifyOfPropertyChange(nameof(TimeStamp));
            }
        }

        public Brush GetBrush()
        {
            // The high limit is checked first, and a limit is only used when IsValid accepts it.
            // For example, with limits 0 and 10, a value of 12 gives the high warning brush, -1
            // gives the low one, and 5 gives the normal series brush.
            if (maxValue.IsValid() && NumericValue > maxValue)
                return highWarningBrush;
            if (minValue.IsValid() && NumericValue < minValue)
                return lowWarningBrush;
            return seriesBrush;
        }

        public SeriesViewModel SeriesViewModel { get; }
        
        protected override void OnConfigChanged(object sender, EventArgs e)
        {
            DisplayName = ObservationPropertySourceTtu.DisplayName;
            // Swapping the conversion on items already in the buffer makes earlier points report
            // values through the new function, since each item computes Value on every read.
            foreach (var item in observationBuffer.Items)
            {
                item.ValueExtractor = ObservationPropertySourceTtu.ObsToDoubleFunc;
            }
            // New brush objects are built on every change, so GetBrush returns the updated colors
            // from then on.
            highWarningBrush = new SolidColorBrush(ObservationPropertySourceTtu.HighWarningColor);
            lowWarningBrush = new SolidColorBrush(ObservationPropertySourceTtu.LowWarningColor);
            seriesBrush = new SolidColorBrush(ObservationPropertySourceTtu.Color);
            minValue = ObservationPropertySourceTtu.YMinimumValue;
            maxValue = ObservationPropertySourceTtu.YMaximumValue;
            SeriesViewModel.YAxisTitle = FormatYAxisTitle();
            SeriesViewModel.SeriesTitle = DisplayName;
            SeriesViewModel.SeriesVisibility = ObservationPropertySourceTtu.Plot ? Visibility.Visible : Visibility.Collapsed;
            SeriesViewModel.Thickness = ObservationPropertySourceTtu.Thickness;
            SeriesViewModel.Brush = new SolidColorBrush(ObservationPropertySourceTtu.Color);
            SeriesViewModel.YMaximumValue = ObservationPropertySourceTtu.YMaximumValue;
            SeriesViewModel.YMinimumValue = ObservationPropertySourceTtu.YMinimumValue;
            SeriesViewModel.TrendLineType = ObservationPropertySourceTtu.TrendLineType;
            SeriesViewModel.TrendLineBrush = new SolidColorBrush(ObservationPropertySourceTtu.TrendLineColor);
            SeriesViewModel.TrendLineThickness = ObservationPropertySourceTtu.TrendLineThickness;
            SeriesViewModel.TrendLinePeriod = ObservationPropertySourceTtu.TrendLinePeriod;
            SeriesViewModel.TrendLineZIndex = ObservationPropertySourceTtu.TrendLineZIndex;
            observationBuffer.UpdateInterval = ObservationPropertySourceTtu.UpdateInterval;
        }

        protected override void OnNewObservation(object sender, EventArgs<T> e)
        {
            // Each item captures the conversion current at its arrival; OnConfigChanged replaces
            // it on buffered items when the configuration changes.
            observationBuffer.AddItem(new ObservationValueExtractor<T>(e.Value, ObservationPropertySourceTtu.ObsToDoubleFunc));
        }

        public string FormatYAxisTitle()
        {
            var unit = observationSourceTTU.Unit;
            // A unit without a name gives an empty title rather than null.
            return unit.Name ?? "";
        }


        public override void Update()
        {
            // With no current observation the readout keeps its previous values, which for the
            // text fields start as "--".
            var observation = observationSourceTTU.CurrentObservation;
            if (observation != null)
            {
                NumericValue = observationSourceTTU.ObsToDoubleFunc(observation);
                Value = observationSourceTTU.ObsToStringFunc(observation);
                TimeStamp = observation.UtcTime.ToUserString();
            }
        }
    }
}
