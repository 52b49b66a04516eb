/*
 * Exposes a PSIMHRT sentence as display properties grouped under Data, Status and Accuracies:
 * transponder code, message time, position, attitude, velocities, status texts and one-sigma
 * accuracies. Update swaps in a new sentence only when its type matches. The getters read through
 * a private cast of the base DataSentence, so each read reflects the latest accepted sentence.
 * Formatting is delegated: time values use the user-string helpers, velocities get a fixed format
 * string, and status texts come from the sentence's own *ToString methods. All properties return
 * strings except the north-east covariance, which is a double.
 */
using System.ComponentModel;
using ElleVo.Common.Time;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Common.Helpers;

namespace ElleVo.IO.Usbl.ViewModels
{
    [DisplayName("PSIMHRT")]
    class PsimHrtDataSentenceViewModel : DataSentenceViewModel
    {
        /// <summary>
        /// The given sentence becomes the initially held DataSentence, and null goes to the base as
        /// the second argument.
        /// </summary>
        public PsimHrtDataSentenceViewModel(PsimHrtDataSentence psimHrtDataSentence)
            : base(psimHrtDataSentence, null)
        {
        }

        #region overrides

        public override void Update(NavViewCore.Observations.DataSentence dataSentence)
        {
            // The as cast yields null for other sentence types or for null input, so the held
            // sentence is left unchanged in those cases.
            var psimHrtDataSentence = dataSentence as PsimHrtDataSentence;
            if (psimHrtDataSentence != null)
            {
                DataSentence = psimHrtDataSentence;
            }
        }

        #endregion

        #region properties

        [Browsable(false)]
        public override string Name
        {
            get { return "PSIMHRT"; }
        }

        /// <summary>
        /// Re-casts the base DataSentence on every read, so it always matches whatever Update last
        /// stored.
        /// </summary>
        private PsimHrtDataSentence PsimHrtDataSentence
        {
            get { return DataSentence as PsimHrtDataSentence; }
        }

        [Category("Data")]
        [DisplayName("Tp Code")]
        [Description("Transponder code")]
        public string TpCode
        {
            // The transponder code shown is the sentence's Id.
            get { return PsimHrtDataSentence.Id.ToString(); }
        }

        [Category("Data")]
        [DisplayName("Message Time")]
        [Description("Time included in message")]
        public string HainMessageTime
        {
            // Unlike the age values below, this uses the date-and-time format, so the full HAIN
            // timestamp is visible.
            get { return PsimHrtDataSentence.HainUtcTime.ToDateTimeUserString(); }
        }

        [Category("Data")]
        [DisplayName("Time Diff")]
        [Description("Time difference between APOS and HAIN")]
        public string AposHainTimeDiff
        {
            // The APOS–HAIN difference is formatted with ToAgeString rather than the seconds-only
            // ToAgeSecondsString used for latency in the other sentence view models.
            get { return PsimHrtDataSentence.AposHainDiff.ToAgeString(); }
        }

        [Category("Data")]
        [DisplayName("Latitude")]
        [Description("Vehicle latitude")]
        public string Latitude
        {
            // Latitude, Longitude and Depth rely on their own types' ToString for units and
            // layout.
            get { return PsimHrtDataSentence.Latitude.ToString(); }
        }

        [Category("Data")]
        [DisplayName("Longitude")]
        [Description("Vehicle longitude")]
        public string Longitude
        {
            get { return PsimHrtDataSentence.Longitude.ToString(); }
        }

        [Category("Data")]
        [DisplayName("Depth")]
        [Description("Vehicle depth")]
        public string Depth
        {
            get { return PsimHrtDataSentence.Depth.ToString(); }
        }

        [Category("Data")]
        [DisplayName("Heading")]
        [Description("Vehicle heading (yaw)")]
        public string Heading
        {
            // The heading shown is the sentence's Yaw value.
            get { return PsimHrtDataSentence.Yaw.ToString(); }
        }

        [Category("Data")]
        [DisplayName("Pitch")]
        [Description("Vehicle pitch")]
        public string Pitch
        {
            get { return PsimHrtDataSentence.Pitch.ToString(); }
        }

        [Category("Data")]
        [DisplayName("Roll")]
        [Description("Vehicle roll")]
        public string Roll
        {
            get { return PsimHrtDataSentence.Roll.ToString(); }
        }

        [Category("Data")]
        [DisplayName("Fwd Vel")]
        [Description("Forward velocity")]
        public string ForwardVelocity
        {
            // The format string is handed to the velocity value's own ToString, which decides how
            // it is read; all three velocities share it so their output lines up.
            get { return PsimHrtDataSentence.FwdVelocity.ToString("0.000 U"); }
        }

        [Category("Data")]
        [DisplayName("Stbd Vel")]
        [Description("Starboard velocity")]
        public string StarboardVelocity
        {
            get { return PsimHrtDataSentence.StbdVelocity.ToString("0.000 U"); }
        }

        [Category("Data")]
        [DisplayName("Down Vel")]
        [Description("Down velocity")]
        public string DownVelocity
        {
            get { return PsimHrtDataSentence.DownVelocity.ToString("0.000 U"); }
        }

        [Category("Status")]
        [DisplayName("Status")]
        [Description("System Status")]
        public string PositionStatus
        {
            // Each status text comes from a dedicated method on the sentence, so its wording is
            // defined there and not here.
            get { return PsimHrtDataSentence.StatusToString(); }
        }

        [Category("Status")]
        [DisplayName("IMU Status")]
        [Description("IMU status")]
        public string ImuStatus
        {
            get { return PsimHrtDataSentence.IMUStatusToString(); }
        }

        [Category("Status")]
        [DisplayName("DVL Status")]
        [Description("DVL status")]
        public string DvlStatus
        {
            get { return PsimHrtDataSentence.DVLStatusToString(); }
        }

        [Category("Status")]
        [DisplayName("Pressure Status")]
        [Description("Pressure (depth) status")]
        public string PressureStatus
        {
            get { return PsimHrtDataSentence.PressureStatusToString(); }
        }

        [Category("Status")]
        [DisplayName("Heading Status")]
        [Description("Heading (Yaw) status")]
        public string HeadingStatus
        {
            get { return PsimHrtDataSentence.HeadingStatusToString(); }
        }

        [Category("Status")]
        [DisplayName("Attitude Status")]
        [Description("Attitude status")]
        public string AttitudeStatus
        {
            get { return PsimHrtDataSentence.AttitudeStatusToString(); }
        }

        [Category("Status")]
        [DisplayName("Psn Aid Status")]
        [Description("Position Aid status")]
        public string PsnAidStatus
        {
            get { return PsimHrtDataSentence.PositionAidStatusToString(); }
        }

        [Category("Accuracies")]
        [DisplayName("N Sigma")]
        [Description("North 1 sigma")]
        public string NorthSigma
        {
            // The accuracy values are shown through their types' default ToString, without the
            // explicit format used for the velocities.
            get { return PsimHrtDataSentence.North1Sigma.ToString(); }
        }

        [Category("Accuracies")]
        [DisplayName("E Sigma")]
        [Description("East 1 sigma")]
        public string EastSigma
        {
            get { return PsimHrtDataSentence.East1Sigma.ToString(); }
        }

        [Category("Accuracies")]
        [DisplayName("Depth Sigma")]
        [Description("Depth 1 sigma")]
        public string DepthSigma
        {
            get { return PsimHrtDataSentence.Depth1Sigma.ToString(); }
        }

        [Category("Accuracies")]
        [DisplayName("R Sigma")]
        [Description("Roll 1 sigma")]
        public string RollSigma
        {
            get { return PsimHrtDataSentence.Roll1Sigma.ToString(); }
        }

        [Category("Accuracies")]
        [DisplayName("P Sigma")]
        [Description("Pitch 1 sigma")]
        public string PitchSigma
        {
            get { return PsimHrtDataSentence.Pitch1Sigma.ToString(); }
        }

        [Category("Accuracies")]
        [DisplayName("H Sigma")]
        [Description("Heading 1 sigma")]
        public string HeadingSigma
        {
            // The heading sigma is taken from Yaw1Sigma, in line with Heading reading Yaw.
            get { return PsimHrtDataSentence.Yaw1Sigma.ToString(); }
        }

        [Category("Accuracies")]
        [DisplayName("NE Covar")]
        [Description("North-East covariance")]
        public double NECovarSigma
        {
            // Returned as a raw double with no unit or format, so how it looks is left to the
            // display.
            get { return PsimHrtDataSentence.NECovariance; }
        }

        #endregion
    }
}
