/*
 * Shows one depth layer of a live profile: counts, mean speeds, azimuth and warning flags from a
 * ProfileRecord, plus two charts. Each Update(ProfileRecord) copies the record's values and
 * rebuilds the polar points from the mean direction and speed. It also appends accepted horizontal
 * speeds to a rolling time series. The parameterless Update only checks the last record's
 * timestamp to mark the row stale. Settings supply the warning and maximum velocities and the size
 * of the averaging window.
 */
using System;
using System.Windows;

using Caliburn.Micro;

using ElleVo.AdcpProfiler.Models;
using ElleVo.AdcpProfiler.Models.Processing;
using ElleVo.AdcpProfiler.Models.Status;
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Collections;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Units;
using ElleVo.Common.Time;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal class ProfileRecordViewModel : BindableObject
    {
        /// <summary>
        /// Rolling history of accepted horizontal speeds for the time-series chart. Update trims it
        /// to the averaging window.
        /// </summary>
        private readonly ObservableQueue<Sample> currentSpeedAvgSamples;
        /// <summary>
        /// After each Update this holds exactly two points: the origin and the mean direction and
        /// speed.
        /// </summary>
        private readonly BindableCollection<Sample> currentDirectionAvgSamples;

        /// <summary>
        /// Lower bound on the rolling window. The queue keeps max(15, settings.AveragingSamples)
        /// speeds, so 15 when AveragingSamples is 10 and 40 when it is 40.
        /// </summary>
        private static int maxSamples = 15;

        private ProfilerSettings settings;

        private int observations;
        private int usedObservations;
        private Speed horizontalSpeed;
        private Speed _speedStd;
        private Speed speedX;
        private Speed speedY;
        private Speed speedZ;
        private Angle azimuth;
        private int sampleIndex;
        private bool isStale;
        /// <summary>
        /// Timestamp of the last applied record. The parameterless Update compares it with the
        /// current time.
        /// </summary>
        private DateTime updateTime;

        public ProfileRecordViewModel(ProfileRecord status, ProfilerSettings settings, double rowHeight,
            ChartType chartType, bool showVerticalSpeed)
        {
            this.settings = settings;

            // Depth comes from the record's elevation through Inverse. Like the row height and
            // chart type, it is fixed for the lifetime of this row.
            Depth = status.Elevation.Inverse();
            MinDepth = status.MinDepth;
            MaxDepth = status.MaxDepth;
            RowHeight = rowHeight;
            ChartType = chartType;
            ShowVerticalSpeed = showVerticalSpeed;


            currentSpeedAvgSamples = new ObservableQueue<Sample>();
            currentDirectionAvgSamples = new BindableCollection<Sample>();

            var avgSeries = new SeriesViewModel
                            {
                                SeriesType = SeriesType.Scatter,
                                SeriesTitle = "Speed (mean)",
                                XAxisTitle = "Samples",
                                YAxisTitle = "Speed (" + Length.DisplayElevationUnit.Symbol + ")",
                                XPath = "X",
                                YPath = "Y",
                                InvertYAxis = true,
                                Source = currentSpeedAvgSamples
                            };

            CurrentSpeedViewModel = new MultiSeriesViewModel
                                    {
                                        AutoColor = true,
                                        ShowLegend = false,
                                    };

            CurrentSpeedViewModel.AddSeries(avgSeries);

            // The polar radius axis tops out at the maximum velocity, which is why Update caps the
            // plotted speed at that value.
            SeriesViewModel avgDirectionSeries = new SeriesViewModel
                                                 {
                                                     SeriesType = SeriesType.PolarScatter,
                                                     MarkerType = MarkerType.Triangle,
                                                     SeriesTitle = "Direction (mean)",
                                                     XAxisTitle = "Degrees",
                                                     YAxisTitle = "Speed (" + Length.DisplayElevationUnit.Symbol + ")",
                                                     XPath = "X",
                                                     YPath = "Y",
                                                     InvertYAxis = true,
                                                     XMinimumValue = 0,
                                                     XMaximumValue = 360,
                                                     YMaximumValue =
                                                         settings.WarningLimits.MaxVelocity.DisplayValue,
                                                     XInterval = 30,
                                                     Source = currentDirectionAvgSamples
                                                 };

            CurrentDirectionPolarViewModel = new MultiSeriesViewModel
            {
                AutoColor = true,
                ShowLegend = false
            };
        
            CurrentDirectionPolarViewModel.AddSeries(avgDirectionSeries);

            // The first record is applied only after both charts and their sources exist, because
            // Update writes into those collections.
            Update(status);
        }

        public double RowHeight { get; }
        public ChartType ChartType { get; }
        public bool ShowPolar => ChartType == ChartType.Polar;
        public bool ShowTimeSeries => ChartType == ChartType.TimeSeries;
        public bool ShowVerticalSpeed { get; }
        public MultiSeriesViewModel CurrentSpeedViewModel { get; }

        public MultiSeriesViewModel CurrentDirectionPolarViewModel { get; }

        public Length Depth { get; }

        public Length MinDepth { get; set; }

        public Length MaxDepth { get; set; }

        public string DepthLabel
        {
            get
            {
                // Both bounds are rounded to whole numbers, so 12.4 and 17.6 give "12 - 18".
                return string.Format("{0:F0} - {1:F0}", MinDepth.Projected2DValue, MaxDepth.Projected2DValue);
            }
        }

        public int Observations
        {
            get { return observations; }
            set
            {
                observations = value;
                NotifyOfPropertyChange(() => Observations);
            }
        }

        public int UsedObservations
        {
            get { return usedObservations; }
            set
            {
                usedObservations = value;
                NotifyOfPropertyChange(() => UsedObservations);
            }
        }

        public Speed HorizontalSpeed
        {
            get { return horizontalSpeed; }
            set
            {
                horizontalSpeed = value;
                NotifyOfPropertyChange(() => HorizontalSpeed);
            }
        }

        public Speed SpeedStd
        {
            get { return _speedStd; }
            set
            {
                // Unlike the other speed setters, this one skips the notification when the value
                // has not changed.
                if (value.Equals(_speedStd))
                {
                    return;
                }

                _speedStd = value;
                NotifyOfPropertyChange(() => SpeedStd);
            }
        }

        public Speed SpeedX
        {
            get { return speedX; }
            set
            {
                speedX = value;
                NotifyOfPropertyChange(() => SpeedX);
            }
        }

        public Speed SpeedY
        {
            get { return speedY; }
            set
            {
                speedY = value;
                NotifyOfPropertyChange(() => SpeedY);
            }
        }

        public Speed SpeedZ
        {
            get { return speedZ; }
            set
            {
                speedZ = value;
                NotifyOfPropertyChange(() => SpeedZ);
                // SpeedZAbsolute, IsUp and IsDown are derived from SpeedZ and have no setters, so
                // they are notified here.
                NotifyOfPropertyChange(() => SpeedZAbsolute);
                NotifyOfPropertyChange(() => IsUp);
                NotifyOfPropertyChange(() => IsDown);
            }
        }

        public Speed SpeedZAbsolute { get { return SpeedZ.AbsoluteValue(); } }

        /// <summary>
        /// Only a strictly positive vertical speed counts as up, so zero is shown as down.
        /// </summary>
        public bool IsUp { get { return SpeedZ.IsGreaterThan(Speed.Zero); } }

        public bool IsDown { get { return !IsUp; } }


        public Angle Azimuth
        {
            get { return azimuth; }
            set
            {
                azimuth = value;
                NotifyOfPropertyChange(() => Azimuth);
            }
        }

        /// <summary>
        /// Both comparisons are strict, so a speed equal to a limit raises neither flag. Update, in
        /// contrast, caps the polar point once the speed equals the maximum.
        /// </summary>
        public bool IsWarning => HorizontalSpeed > settings.WarningLimits.WarningVelocity;
        public bool IsError => HorizontalSpeed > settings.WarningLimits.MaxVelocity;

        public void Update()
        {
            // The row is stale when more than 60 seconds have passed since the last record's
            // timestamp; exactly 60 seconds is still fresh. Applying a record clears the flag.
            IsStale = TimeController.UtcNow - updateTime > TimeSpan.FromSeconds(60);
        }

        public bool IsStale
        {
            get { return isStale; }
            set
            {
                isStale = value;
                NotifyOfPropertyChange(() => IsStale);
            }
        }

        public void Update(ProfileRecord status)
        {
            updateTime = status.UpdateTimeStamp;

            IsStale = false;
            Observations = status.NumObservation;
            UsedObservations = status.VelocityUsedCount;

            HorizontalSpeed = status.GetHorizontalAvgSpeed();
            SpeedStd = status.VelocityEastStd;
            SpeedX = status.VelocityEastAvg;
            SpeedY = status.VelocityNorthAvg;

            Azimuth = status.GetAverageAzimuth();
            SpeedZ = status.VelocityUpAvg;


            // The polar series is rebuilt from scratch: first an origin point, then the mean
            // point.
            currentDirectionAvgSamples.Clear();
            currentDirectionAvgSamples.Add(new Sample(0, 0, 0));

            // Speeds at or above the maximum are drawn at the maximum so the point stays on the
            // polar axis. A mean of 2.5 with a maximum of 2.0 is plotted at 2.0 along the mean
            // azimuth.
            if (HorizontalSpeed >= settings.WarningLimits.MaxVelocity)
            {
                currentDirectionAvgSamples.Add(new Sample(0, Azimuth.DecimalDegrees, settings.WarningLimits.MaxVelocity.DisplayValue));
            }
            else
            {
                currentDirectionAvgSamples.Add(new Sample(0, Azimuth.DecimalDegrees, HorizontalSpeed.DisplayValue));
            }



            // A record without velocities leaves the time series as it was.
            if (status.Velocities != null)
            {
                // The queue is the bound Source of the time-series chart, so it is changed on the
                // application dispatcher. Invoke blocks until that work is done.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (var velocity in status.Velocities)
                    {
                        // Rejected velocities are skipped and do not use up an x position.
                        if (velocity.Accepted)
                        {
                            currentSpeedAvgSamples.Enqueue(new Sample(0, sampleIndex++, velocity.HorizontalSpeed));
                        }
                    }

                    try
                    {
                        // The oldest speeds are dropped until the window size is reached; 18
                        // queued with a window of 15 removes the first 3. Any exception is only
                        // written to the trace output.
                        while (currentSpeedAvgSamples.Count >
                               Math.Max(maxSamples, settings.AveragingSamples))
                        {
                            currentSpeedAvgSamples.Dequeue();
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.Message);
                    }
                });
            }

            // Computed values such as IsWarning, IsError and DepthLabel raise no notification of
            // their own. Refresh runs only after every field has been set.
            Refresh();
        }
    }
}
