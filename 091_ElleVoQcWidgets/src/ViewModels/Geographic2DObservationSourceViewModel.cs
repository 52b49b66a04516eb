/*
 * Charts a geographic source's position changes as bearing and distance points, and shows its
 * latest latitude, longitude and deltas as text. The constructor builds a time-limited buffer and
 * a SeriesViewModel bound to it, then subscribes to DeltaPositionChanged, whose handler adds one
 * point per change. OnConfigChanged copies source settings onto the series and buffer, Update
 * refreshes the text fields and passes a fade value to every buffered point, and Cleanup removes
 * the delta subscription before the base removes its own.
 */
using System;
using System.Windows;
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.QcWidgets.Models;

namespace ElleVo.QcWidgets.ViewModels
{
    internal class Geographic2DObservationSourceViewModel : QcObservationSourceViewModel<Geographic2DObservation>
    {
        private readonly Geographic2DObservationSource geographic2DObservationSource;
        private readonly ObservableObservationBuffer<DistanceAngleObservationEx> observationBuffer;
        private string latitude;
        private string longitude;
        private string deltaDistance;
        private string deltaAngle;
        private string deltaTime;

        /// <summary>
        /// Static, so one format string is shared by every instance of this view model.
        /// </summary>
        public static string displayDistanceFormat = "#,##0.00 u";

        public Geographic2DObservationSourceViewModel(Geographic2DObservationSource observationSource)
            : base(observationSource)
        {
            geographic2DObservationSource = observationSource;
            // The buffer starts with the source's update interval and the 30-second
            // DefaultBufferDuration; its Items collection is the chart's data source, so whatever
            // is added to it is plotted.
            observationBuffer = new ObservableObservationBuffer<DistanceAngleObservationEx>(observationSource.UpdateInterval)
                {BufferDuration = DefaultBufferDuration };

            DisplayName = observationSource.DisplayName;
            // Each text field shows "--" until Update first sets it; latitude and longitude keep
            // it as long as the source has no current observation.
            latitude = "--";
            longitude = "--";
            deltaDistance = "--";
            deltaAngle = "--";
            deltaTime = "--";
            
            // Each point is plotted with its bearing in decimal degrees on a fixed 0 to 360 X axis
            // with 45-degree ticks, and its distance from 0 on the Y axis, read through the path
            // the source supplies. The marker template fills an ellipse with the series brush and
            // binds its opacity to each point's Opacity property.
            SeriesViewModel = new SeriesViewModel()
            {
                Source = observationBuffer.Items,
                SeriesType = geographic2DObservationSource.SeriesType,
                SeriesTitle = geographic2DObservationSource.DisplayName,
                SeriesVisibility = geographic2DObservationSource.Plot ? Visibility.Visible : Visibility.Collapsed,
                XPath = "Angle.DecimalDegrees",
                XMinimumValue = 0,
                XMaximumValue = 360,
                XInterval = 45,
                YPath = geographic2DObservationSource.GetDistanceValuePath(),
                YMinimumValue = 0,
                YAxisTitle = "Distance",
                Thickness = 0.5,
                MarkerTemplate = DataTemplateFactory.CreateDataTemplate("<DataTemplate><Ellipse Stretch='Fill' HorizontalAlignment='Stretch' VerticalAlignment='Stretch' Fill='{Binding Series.ActualBrush}' Opacity='{Binding Item.Opacity}' MinWidth='10' MinHeight='10'/></DataTemplate>"),
            };
            
            // Subscribed in the constructor, so the buffer collects delta points from construction
            // onward; Cleanup detaches it.
            geographic2DObservationSource.DeltaPositionChanged += OnDeltaPositionChanged;
        }

        private void OnDeltaPositionChanged(object sender, EventArgs e)
        {
            // Each change adds one point stamped with the current observation's SystemTime,
            // pairing the source's delta distance and delta angle at that moment.
            observationBuffer.AddItem(new DistanceAngleObservationEx(geographic2DObservationSource.CurrentObservation.SystemTime,
                geographic2DObservationSource.DeltaDistance, geographic2DObservationSource.DeltaAngle));
        }

        public Geographic2DObservationSource Geographic2DObservationSource => geographic2DObservationSource;

        public TimeSpan BufferDuration { get => observationBuffer.BufferDuration; set => observationBuffer.BufferDuration = value; }

        public string Latitude
        { get => latitude;
            set
            {
                // Assigning an equal string returns early so no change notification is raised; the
                // other text setters follow the same pattern.
                if (latitude == value)
                    return;
                latitude = value;
                NotifyOfPropertyChange(nameof(Latitude));
            }
        }

        public string Longitude
        {
            get => longitude;
            set
            {
                if (longitude == value)
                    return;
                longitude = value;
                NotifyOfPropertyChange(nameof(Longitude));
            }
        }

        public string DeltaDistance
        {
            get => deltaDistance;
            set
            {
                if (deltaDistance == value)
                    return;
                deltaDistance = value;
                NotifyOfPropertyChange(nameof(DeltaDistance));
            }
        }

        public string DeltaAngle
        {
            get => deltaAngle;
            set
            {
                if (deltaAngle == value)
                    return;
                deltaAngle = value;
                NotifyOfPropertyChange(nameof(DeltaAngle));
            }
        }

        public string DeltaTime
        {
            get => deltaTime;
            set
            {
                if (deltaTime == value)
                    return;
                deltaTime = value;
                NotifyOfPropertyChange(nameof(DeltaTime));
            }
        }

        public SeriesViewModel SeriesViewModel { get; }

        protected override void OnConfigChanged(object sender, EventArgs e)
        {
            DisplayName = geographic2DObservationSource.DisplayName;
            var distancePath = geographic2DObservationSource.GetDistanceValuePath();
            // Refresh is called only when the distance path actually changes, so the buffered
            // items are refreshed for the new Y path; the remaining settings are copied on every
            // call.
            if (distancePath != SeriesViewModel.YPath)
            {
                SeriesViewModel.YPath = distancePath;
                observationBuffer.Refresh();
            }
            SeriesViewModel.SeriesType = geographic2DObservationSource.SeriesType;
            SeriesViewModel.SeriesTitle = DisplayName;
            SeriesViewModel.SeriesVisibility = geographic2DObservationSource.Plot ? Visibility.Visible : Visibility.Collapsed;
            observationBuffer.UpdateInterval = geographic2DObservationSource.UpdateInterval;
        }

        public override void Update()
        {
            var obs = Geographic2DObservationSource.CurrentObservation;

            if (obs != null)
            {
                Latitude = obs.Latitude.ToString();
                Longitude = obs.Longitude.ToString();
            }

            DeltaTime = geographic2DObservationSource.DeltaTime.ToString("g");
            // The delta distance is converted into the source's configured LengthUnit before it is
            // formatted with displayDistanceFormat.
            DeltaDistance = geographic2DObservationSource.DeltaDistance.ToUnitType(geographic2DObservationSource.LengthUnit).ToString(displayDistanceFormat);
            DeltaAngle = geographic2DObservationSource.DeltaAngle.ToDisplayAngleString();

            foreach (var item in observationBuffer.Items)
            {
                // Every buffered point is given a third of the buffer duration in seconds; with
                // the default 30-second buffer that is 10.
                item.UpdateOpacity(BufferDuration.TotalSeconds / 3);
            }

        }

        public override void Cleanup()
        {
            // The delta handler is removed here, then base.Cleanup removes the ConfigChanged and
            // NewObservation handlers that Initialize added.
            geographic2DObservationSource.DeltaPositionChanged -= OnDeltaPositionChanged;
            base.Cleanup();
        }
    }
}
