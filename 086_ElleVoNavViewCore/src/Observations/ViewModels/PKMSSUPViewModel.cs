/*
 * Presents a PKMSSUP sentence as property rows in two groups: Data for the message time and AUV
 * for vehicle status, triggering and power. Every getter reads the current DataSentence of the
 * DataSentenceViewModel base on demand. Most values are turned into text with ToString before they
 * are shown.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.MathEx;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    /// <summary>
    /// Reflection readers such as ObservationObserver.Name pick up this class-level DisplayName and
    /// fall back to the type name without it.
    /// </summary>
    [DisplayName("PKMSSUP")]
    public class PKMSSUPViewModel : DataSentenceViewModel<PKMSSUP>
    {
        private const string auvClass = "Class: H for HUGIN/MUNIN AUV";

        public PKMSSUPViewModel(PKMSSUP value)
            : base(value) { }

        #region NMEA Sentence Properties

        [Browsable(false)]
        public override string Name => "PKMSSUP";

        [Category("Data")]
        [DisplayName("POSIX")]
        public double Posix => DataSentence.PosixTime;

        [Category("Data")]
        [DisplayName("UTC time")]
        public string UtcTimeOfDay => DataSentence.MessageUtc.ToString();

        [Category("AUV")]
        [DisplayName("Class")]
        [Description("Class: H for HUGIN/MUNIN AUV")]
        public string Class => DataSentence.Class;

        /// <summary>
        /// Id and Posix keep their numeric types instead of being turned into strings.
        /// </summary>
        [Category("AUV")]
        [DisplayName("Id")]
        public int Id => DataSentence.Id;

        [Category("AUV")]
        [DisplayName("Status")]
        [Description("D (on deck), S (at surface), or U (submerged)")]
        public string AuvStatus => DataSentence.AuvStatus;

        [Category("AUV")]
        [DisplayName("Master trigger mode")]
        [Description("T(ime) or D(istance)")]
        public string MasterTriggerMode => DataSentence.MasterTriggerMode;

        /// <summary>
        /// The unit of this rate depends on MasterTriggerMode: hertz for time triggering and metres
        /// for distance triggering, as the descriptions state.
        /// </summary>
        [Category("AUV")]
        [DisplayName("Master trigger rate")]
        [Description("trigger rate in Hz, or distance in metres")]
        public string MasterTriggerRate => DataSentence.MasterTriggerRate.ToString();

        [Category("AUV")]
        [DisplayName("Secondary payload trigger rate")]
        [Description("in hz")]
        public string SecondaryPayloadTriggerRate => DataSentence.SecondaryPayloadTriggerRate.ToString();

        [Category("AUV")]
        [DisplayName("System voltage")]
        [Description("in volts")]
        public string SystemVoltage => DataSentence.SystemVoltage.ToString();

        [Category("AUV")]
        [DisplayName("Remaining battery life")]
        public string RemainingBatteryLife => DataSentence.RemainingBatteryLife.ToString();
        #endregion

    }
}
