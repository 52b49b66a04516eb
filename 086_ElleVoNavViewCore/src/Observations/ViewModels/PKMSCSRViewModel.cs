/*
 * Lays out the fields of a parsed PKMSCSR sentence for the property grid in three categories. The
 * "Data" category holds the sentence's POSIX and UTC times, and "AUV" holds the vehicle's class
 * and id. The "Mission" category holds the plan line number, depth, altitude, speed and course
 * references, control and guidance modes, remaining duration and distance, mission state, and
 * payload relay status. Each property reads DataSentence from the DataSentenceViewModel base when
 * it is read. Reference, duration, distance and relay values go through ToString, and mode and
 * state strings are passed on unchanged.
 */
using System.ComponentModel;


using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("PKMSCSR")]
    public class PKMSCSRViewModel : DataSentenceViewModel<PKMSCSR>
    {
        public PKMSCSRViewModel(PKMSCSR value)
            : base(value)
        {
        }


        /// <summary>
        /// Used as the Description of Class, which the grid shows as help text for that row.
        /// </summary>
        private const string auvClass = "Class: H for HUGIN/MUNIN AUV";

        /// <summary>
        /// Hidden from the grid so the sentence identifier does not appear as a row; it returns the
        /// same fixed identifier on every read.
        /// </summary>
        [Browsable(false)]
        public override string Name => "PKMSCSR";

        /// <summary>
        /// The POSIX time is passed on as the raw double with no conversion, while the UTC time
        /// below is MessageUtc turned into a string.
        /// </summary>
        [Category("Data")]
        [DisplayName("POSIX")]
        public double Posix => DataSentence.PosixTime;

        [Category("Data")]
        [DisplayName("UTC time")]
        public string UtcTimeOfDay => DataSentence.MessageUtc.ToString();

        [Category("AUV")]
        [DisplayName("Class")]
        [Description(auvClass)]
        public string Class => DataSentence.Class;

        [Category("AUV")]
        [DisplayName("Id")]
        public int Id => DataSentence.Id;

        [Category("Mission")]
        [DisplayName("MP line number")]
        [Description("Mission plan line number")]
        public int MissionPlanLineNumber => DataSentence.MissionPlanLineNumber;

        [Category("Mission")]
        [DisplayName("Depth reference")]
        public string DepthReference => DataSentence.DepthReference.ToString();

        [Category("Mission")]
        [DisplayName("Altitude reference")]
        public string AltitudeReference => DataSentence.AltitudeReference.ToString();

        [Category("Mission")]
        [DisplayName("Depth control mode")]
        public string DepthControlMode => DataSentence.DepthControlMode;

        [Category("Mission")]
        [DisplayName("Speed reference")]
        public string SpeedReference => DataSentence.SpeedReference.ToString();

        [Category("Mission")]
        [DisplayName("Speed control mode")]
        public string SpeedControlMode => DataSentence.SpeedControlMode;

        [Category("Mission")]
        [DisplayName("Course/heading reference")]
        public string CourseOrHeadingReference => DataSentence.CourseOrHeadingReference.ToString();

        [Category("Mission")]
        [DisplayName("Guidance mode")]
        public string GuidanceMode => DataSentence.GuidanceMode;

        [Category("Mission")]
        [DisplayName("Remaining duration")]
        public string RemainingDuration => DataSentence.RemainingDuration.ToString();

        [Category("Mission")]
        [DisplayName("Remaining distance")]
        public string RemainingDistance => DataSentence.RemainingDistance.ToString();

        [Category("Mission")]
        [DisplayName("Mission state")]
        public string MissionState => DataSentence.MissionState;

        [Category("Mission")]
        [DisplayName("Payload relay status")]
        public string PayloadRelayStatus => DataSentence.PayloadRelayStatus.ToString();
    }

}
