/*
 * Shows the latest DVL observation status from a LodestarSystem as text fields and status images.
 * The event handler stores each arriving status and sets a flag; Update, which the dashboard
 * calls, refreshes all bindings once any status has arrived and then recomputes OverallStatus from
 * the status's age and its rejection flags.
 */
using System;
using System.Linq;
using System.Windows.Media;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.IO.Lodestar.ViewModels
{
    class DvlObservationStatusViewModel : LodestarSystemStatusViewModel
    {
        private bool hasNewData;

        public DvlObservationStatusViewModel(Models.LodestarSystem lodestarSystem) : base(lodestarSystem)
        {
        }

        public Models.DvlObservationStatus DvlObservationStatus { get; private set; }

        /// <summary>
        /// Age is the current system time minus the status's time of validity.
        /// </summary>
        public string Age => (LodestarSystem.LodestarSystemTime - DvlObservationStatus?.SonSystemTimeOfValidity).ToPrettyAgeString();

        public string Residual1 => DvlObservationStatus?.Residual1.ToString();

        public string Residual2 => DvlObservationStatus?.Residual2.ToString();

        public string Residual3 => DvlObservationStatus?.Residual3.ToString();

        public string Residual4 => DvlObservationStatus?.Residual4.ToString();

        /// <summary>
        /// The "E" format gives scientific notation with six decimals, so 0.00123 shows as
        /// 1.230000E-003.
        /// </summary>
        public string MahalanobisDistance => DvlObservationStatus?.MahalanobisDistance.ToString("E");

        public string RejectionStatusDisplayText
        {
            get
            {
                if (DvlObservationStatus != null)
                {
                    // Only the first text from the flag conversion is shown; an empty result gives
                    // null.
                    return Models.DvlObservationStatus.RejectionFlagsToString(DvlObservationStatus.RejectionStatus).FirstOrDefault();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// With no status the lifted comparison with None is false, so FailImage is returned.
        /// </summary>
        public ImageSource RejectionStatus => DvlObservationStatus?.RejectionStatus == Models.DvlObservationStatus.RejectionFlags.None ? Images.OkImage : Images.FailImage;

        private void OnDvlObservationStatus(object sender, DataSentenceEventArgs<Models.DvlObservationStatus> e)
        {
            DvlObservationStatus = e.DataSentence;
            hasNewData = true;
        }

        protected override void OnInitialize()
        {
            LodestarSystem.NewDvlObservationStatus += OnDvlObservationStatus;
            base.OnInitialize();
        }

        protected override void OnDeactivate(bool close)
        {
            // Only a closing deactivation detaches the handler; a temporary one keeps receiving
            // statuses.
            if (close)
                LodestarSystem.NewDvlObservationStatus -= OnDvlObservationStatus;

            base.OnDeactivate(close);
        }

        public override void Update()
        {
            if (hasNewData)
                Refresh();
            UpdateOverallStatus();
        }

        private void UpdateOverallStatus()
        {
            if (DvlObservationStatus is null)
            {
                OverallStatus = Images.UnknownImage;
                return;
            }

            var age = LodestarSystem.LodestarSystemTime - DvlObservationStatus.SonSystemTimeOfValidity;

            // Thresholds are strict: an age of 31 s fails, 20 s or exactly 30 s warns, and 15 s or
            // less falls through to the rejection image.
            if (age > TimeSpan.FromSeconds(30.0))
            {
                OverallStatus = Images.FailImage;
            }
            else if (age > TimeSpan.FromSeconds(15.0))
            {
                OverallStatus = Images.WarningImage;
            }
            else
            {
                OverallStatus = RejectionStatus;
            }
        }
    }
}
