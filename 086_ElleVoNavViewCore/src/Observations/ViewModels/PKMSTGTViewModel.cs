/*
 * Shows a PKMSTGT target report as a single Target category of read-only rows: transmission and
 * acquisition times, target position, depth, number, name, status and option text. Each getter
 * pulls from the DataSentence held by the base class when it is read, so values follow whichever
 * sentence is current. The class carries both a DisplayName and a Description, which reflection
 * readers can show for the type itself.
 */
using System.ComponentModel;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.Common.Helpers;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("PKMSTGT")]
    [Description("Target information")]
    internal class PKMSTGTViewModel : DataSentenceViewModel<PKMSTGT>
    {

        public PKMSTGTViewModel(PKMSTGT pkmslld)
            : base(pkmslld) { }
        #region NMEA Sentence Properties

        [Browsable(false)]
        public override string Name => "NMEA PKMSTGT";

        [Category("Target")]
        [DisplayName("Message transmission POSIX")]
        public double Posix => DataSentence.MessageTransmissionPosixTime;

        /// <summary>
        /// This row formats MessageTransmissionPosixTime, the same value shown in the POSIX row,
        /// with ToString.
        /// </summary>
        [Category("Target")]
        [DisplayName("Message transmission UTC")]
        public string UtcTimeOfDay => DataSentence.MessageTransmissionPosixTime.ToString();

        [Category("Target")]
        [DisplayName("Target aquisition POSIX")]
        public double TargetAquisitionPosixTime => DataSentence.TargetAquisitionPosixTime;

        [Category("Target")]
        [DisplayName("Target aquisition UTC")]
        public string TargetAquisitionUtc => DataSentence.TargetAquisitionUtc.ToString();

        [Category("Target")]
        public string Latitude => DataSentence.Latitude.ToString();

        [Category("Target")]
        public string Longitude => DataSentence.Longitude.ToString();

        [Category("Target")]
        [DisplayName("Depth")]
        public string Depth => DataSentence.DepthOfTarget.ToString();

        [Category("Target")]
        [DisplayName("Number")]
        public string TargetNumber => DataSentence.TargetNumber.ToString();

        [Category("Target")]
        [DisplayName("Name")]
        public string TargetName => DataSentence.TargetName;

        [Category("Target")]
        [DisplayName("Message status")]
        [Description("A(ctive), I(nformation), V(oid)")]
        public string MessageStatus => DataSentence.MessageStatus;

        [Category("Target")]
        [DisplayName("Option information")]
        public string OptionInformation => DataSentence.OptionInformation;
        #endregion

    }
}
