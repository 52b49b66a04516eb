/*
 * Shows the latest position-aiding observation status from a Lodestar system, fed by three event
 * streams (SUSBL, GPS and external position) that are attached on initialize and removed on close.
 * Each handler keeps only enabled sentences, stores the sentence as the latest status and raises a
 * flag. The periodic Update call then turns the lat/lon residuals into X/Y distance strings,
 * refreshes all bindings and sets the overall status image from the observation's age and
 * validity. Static helpers turn the same angular residuals into range and bearing for a polar
 * scatter plot.
 */
using System;
using System.Windows.Media;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Models;
using ElleVo.NavViewCore.Observations.Events;
using AgingPolarScatterItem = ElleVo.IO.IxBlueIns.ViewModels.AgingPolarScatterItem;
using Images = ElleVo.Framework.Images;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal class PositionObservationStatusViewModel : LodestarSystemStatusViewModel
    {
        private bool hasNewData;
        private string updateSource;

        public PositionObservationStatusViewModel(LodestarSystem lodestarSystem) : base(lodestarSystem)
        { }

        public IPositionObservationStatus LatestPositionObservationStatus { get; private set; }

        /// <summary>
        /// With no observation yet, the nullable subtraction yields a null TimeSpan? that is handed
        /// to ToPrettyAgeString.
        /// </summary>
        public string Age => (LodestarSystem.LodestarSystemTime - LatestPositionObservationStatus?.SonSystemTimeOfValidity).ToPrettyAgeString();

        public string UpdateSource
        {
            get => updateSource;
            set
            {
                if (value == updateSource)
                {
                    return;
                }

                updateSource = value;
                NotifyOfPropertyChange(nameof(UpdateSource));
            }
        }
       
        public string ResidualX { get; private set; }
        public string ResidualY { get; private set; }

        public string ResidualString { get; set; }

        public string ResidualDepth => LatestPositionObservationStatus?.ResidualDepth.ToPrettyDistanceString();
        /// <summary>
        /// The "E" format gives scientific notation with six decimals, so 1234.56 is shown as
        /// 1.234560E+003.
        /// </summary>
        public string MahalanobisDistance => LatestPositionObservationStatus?.MahalanobisDistance.ToString("E");

        public string RejectionStatusDisplayText => LatestPositionObservationStatus?.RejectionStatusMessage ?? NoData;

        /// <summary>
        /// Comparing with true folds the no-observation case (null) into the fail image.
        /// </summary>
        public ImageSource RejectionStatus => LatestPositionObservationStatus?.IsValid == true
            ? Framework.Images.OkImage
            : Framework.Images.FailImage;

        /// <summary>
        /// One arcminute is taken as one nautical mile, so the minute count is used directly as a
        /// length: a latitude residual of 0.001° is 0.06' and becomes 0.06 NM, about 111 m.
        /// Longitude gets the same treatment, and the pair is returned with longitude first as X
        /// and latitude as Y.
        /// </summary>
        public static (Length X, Length Y) ApproximateMetreResiduals(Angle latResidual, Angle lonResidual)
        {
            var deltaLat = new Length(latResidual.TotalMinutes, LengthUnit.NauticalMile); //1 degree = 60 nm so total minutes is 60x too large
            var deltaLon = new Length(lonResidual.TotalMinutes, LengthUnit.NauticalMile);
            return (deltaLon, deltaLat);
        }

        /// <summary>
        /// Range is the Euclidean length of the X/Y pair, e.g. X = 3 m and Y = 4 m give 5 m; the
        /// bearing comes from Angle.Bearing on the same pair.
        /// </summary>
        private static (Length Range, Angle Bearing) GetRangeBearing(Length x, Length y)
        {
            var range = Length.FromMetres(Math.Sqrt((x.Metres * x.Metres) + (y.Metres * y.Metres)));
            var bearing = Angle.Bearing(x, y);
            return (range, bearing);
        }

        public static Length MaxPlotResidual => Length.FromDistance(20);

        /// <summary>
        /// Builds one plot point from an observation: residuals to X/Y lengths, then to range and
        /// bearing, stamped with the observation's SystemTime.
        /// </summary>
        public static AgingPolarScatterItem CreateObs(IPositionObservationStatus obsStatus)
        {
            var resids = ApproximateMetreResiduals(obsStatus.ResidualLat, obsStatus.ResidualLon);
            (Length Range, Angle Bearing) rb = GetRangeBearing(resids.X, resids.Y);
            return new AgingPolarScatterItem(obsStatus.SystemTime, rb.Range, rb.Bearing);
        }

        private void OnSUsblObservationStatus(object sender, DataSentenceEventArgs<SUsblObservationStatus> e)
        {
            // Disabled sentences are dropped, so the previous observation stays shown; whichever
            // enabled source reported last is the one displayed.
            if (e.DataSentence.IsEnabled)
            {
                UpdateSource = "SUSBL";
                LatestPositionObservationStatus = e.DataSentence;
                hasNewData = true;
            }
        }

        private void OnXposObservationStatus(object sender, DataSentenceEventArgs<XPosObservationStatus> e)
        {
            if (e.DataSentence.IsEnabled)
            {
                UpdateSource = "External Position";
                LatestPositionObservationStatus = e.DataSentence;
                hasNewData = true;
            }
        }

        private void OnGpsObservationStatus(object sender, DataSentenceEventArgs<GpsPositionObservationStatus> e)
        {
            if (e.DataSentence.IsEnabled)
            {
                UpdateSource = "GPS";
                LatestPositionObservationStatus = e.DataSentence;
                hasNewData = true;
            }
        }

        protected override void OnInitialize()
        {
            LodestarSystem.NewSUsblObservationStatus += OnSUsblObservationStatus;
            LodestarSystem.NewGpsPositionObservationStatus += OnGpsObservationStatus;
            LodestarSystem.NewXPosObservationStatus += OnXposObservationStatus;
            base.OnInitialize();
        }

        /// <summary>
        /// Handlers are removed only when the screen closes; a plain deactivation keeps them
        /// attached so data still collects while hidden.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                LodestarSystem.NewSUsblObservationStatus -= OnSUsblObservationStatus;
                LodestarSystem.NewGpsPositionObservationStatus -= OnGpsObservationStatus;
                LodestarSystem.NewXPosObservationStatus -= OnXposObservationStatus;
            }
            base.OnDeactivate(close);
        }

        public override void Update()
        {
            // The residual strings are set without change notification, so the Refresh that
            // follows is what pushes them and every other derived property to the view.
            if (hasNewData)
            {
                ResidualsToDistance(LatestPositionObservationStatus);
                Refresh();
            }
            // Runs on every tick, not only on new data, because the age keeps growing with system
            // time.
            UpdateOverallStatus();
        }

        //Amber if over 15s
        //Red if > 30s
        private void UpdateOverallStatus()
        {
            if (LatestPositionObservationStatus == null)
            {
                OverallStatus = Images.UnknownImage;
                return;
            }

            // Age is measured on the Lodestar clock against the observation's time of validity.
            // The 30 s test must come first: at 20 s the result is the warning image, at 40 s the
            // fail image, and at exactly 15 s neither threshold is exceeded so the rejection
            // status decides.
            TimeSpan age = LodestarSystem.LodestarSystemTime - LatestPositionObservationStatus.SonSystemTimeOfValidity;
            if (age > TimeSpan.FromSeconds(30.0))
            {
                OverallStatus = Images.FailImage;
                return;
            }

            if (age > TimeSpan.FromSeconds(15.0))
            {
                OverallStatus = Images.WarningImage;
                return;
            }

            OverallStatus = RejectionStatus;
        }

        private void ResidualsToDistance(IPositionObservationStatus observationStatus)
        {
            // With no observation the earlier strings are left as they were.
            if (observationStatus == null)
            {
                return;
            }

            var (deltaLon, deltaLat) = ApproximateMetreResiduals(observationStatus.ResidualLat, observationStatus.ResidualLon);
            ResidualX = deltaLon.ToDistanceString();
            ResidualY = deltaLat.ToDistanceString();
            // Combines both parts into one display string, e.g. "X:<x> Y:<y>" in the format
            // ToDistanceString produces.
            ResidualString = $"X:{ResidualX} Y:{ResidualY}";
        }
    }
}
