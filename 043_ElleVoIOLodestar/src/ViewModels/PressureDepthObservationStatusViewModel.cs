/*
 * Shows the latest pressure depth observation status from a Lodestar system as text fields and
 * status images. Observations arrive through the system's event, which is subscribed on initialize
 * and removed only when the screen is closed. The handler just stores the latest status. Update
 * then refreshes the bindings and recomputes the overall status from the observation's age and
 * rejection flags.
 */
using System.Linq;
using System.Windows.Media;
using ElleVo.IO.Lodestar.Models;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.IO.Lodestar.ViewModels
{
    class PressureDepthObservationStatusViewModel : LodestarSystemStatusViewModel
    {
        private bool hasNewData = false;

        public PressureDepthObservationStatusViewModel(LodestarSystem lodestarSystem) : base(lodestarSystem)
        {
        }

        public PressureDepthObservationStatus PressureDepthObservationStatus { get; private set; }

        public string Age => (LodestarSystem.LodestarSystemTime - PressureDepthObservationStatus?.SonSystemTimeOfValidity).ToPrettyAgeString();
        public string ResidualDepth => PressureDepthObservationStatus?.ResidualDepth.ToString();
        public string MahalanobisDistance => PressureDepthObservationStatus?.MahalanobisDistance.ToString("E");
        /// <summary>
        /// Shows only the first string RejectionFlagsToString produces for the flags, or an empty
        /// string while no status has arrived.
        /// </summary>
        public string RejectionStatusDisplayText => PressureDepthObservationStatus is null? string.Empty:PressureDepthObservationStatus.RejectionFlagsToString(PressureDepthObservationStatus.RejectionStatus).FirstOrDefault();
        /// <summary>
        /// With no status the nullable comparison is false, so the fail image is shown until data
        /// arrives.
        /// </summary>
        public ImageSource RejectionStatus => PressureDepthObservationStatus?.RejectionStatus==PressureDepthObservationStatus.RejectionFlags.None? Images.OkImage : Images.FailImage;

        private void OnPressureDepthObservationStatus(object sender, DataSentenceEventArgs<PressureDepthObservationStatus> e)
        {
            PressureDepthObservationStatus = e.DataSentence;
            hasNewData = true;
        }

        protected override void OnInitialize()
        {
            LodestarSystem.NewPressureDepthObservationStatus += OnPressureDepthObservationStatus;
            base.OnInitialize();
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                LodestarSystem.NewPressureDepthObservationStatus -= OnPressureDepthObservationStatus;
            }
            base.OnDeactivate(close);
        }

        public override void Update()
        {
            if (hasNewData)
            {
                // Refresh raises change notifications for every property, so the view reads Age
                // and the other derived strings again.
                Refresh();
            }
            UpdateOverallStatus();
        }

        private void UpdateOverallStatus()
        {
            if (PressureDepthObservationStatus == null)
            {
                OverallStatus = Images.UnknownImage;
                return;
            }

            // Age is current system time minus validity time.
            var age = LodestarSystem.LodestarSystemTime - PressureDepthObservationStatus.SonSystemTimeOfValidity;

            // An age over 30 s is a failure and over 15 s a warning. For example, 20 s or exactly
            // 30 s gives the warning image, and 10 s falls through to the rejection status image.
            if (age > System.TimeSpan.FromSeconds(30))
            {
                OverallStatus = Images.FailImage;
                return;
            }

            if (age > System.TimeSpan.FromSeconds(15))
            {
                OverallStatus = Images.WarningImage;
                return;
            }

            OverallStatus = RejectionStatus;
        }
    }
}
