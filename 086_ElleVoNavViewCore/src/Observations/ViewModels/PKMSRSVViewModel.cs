/*
 * Exposes a decoded PKMSRSV sentence as read-only property rows. Each getter reads the sentence
 * held by the DataSentenceViewModel base at the moment it is called, so a newer sentence shows up
 * without re-creating the view model. Category groups the rows, DisplayName sets the shown label
 * and Description supplies the help text.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("PKMSRSV")]
    internal class PKMSRSVViewModel : DataSentenceViewModel<PKMSRSV>
    {
        private const string auvClass = "Class: H for HUGIN/MUNIN AUV";

        public PKMSRSVViewModel(PKMSRSV pkmslld)
            : base(pkmslld) { }
        #region NMEA Sentence Properties

        /// <summary>
        /// Browsable(false) keeps Name out of listings that filter on IsBrowsable, so it never
        /// appears among the data rows.
        /// </summary>
        [Browsable(false)]
        public override string Name => "PKMSRSV";

        [Category("Data")]
        [DisplayName("POSIX")]
        public double Posix => DataSentence.PosixTime;

        [Category("Data")]
        [DisplayName("UTC Time")]
        public string UtcTimeOfDay => DataSentence.MessageUtc.ToString();

        [Category("HSV")]
        [DisplayName("RSV State")]
        [Description("A(ctive)")]
        public string RsvState => DataSentence.RsvState;

        /// <summary>
        /// With no DisplayName, Latitude and Longitude are labelled by their property names.
        /// </summary>
        [Category("HSV")]
        public string Latitude => DataSentence.Latitude.ToString();

        [Category("HSV")]
        public string Longitude => DataSentence.Longitude.ToString();

        [Category("HSV")]
        [DisplayName("Heading")]
        public string Heading => DataSentence.Heading.ToString();

        [Category("HSV")]
        [DisplayName("Course")]
        public string Course => DataSentence.Course.ToString();

        [Category("HSV")]
        [DisplayName("Speed")]
        public string Speed => DataSentence.Speed.ToString();

        [Category("HSV")]
        [DisplayName("Option information")]
        public string OptionInformation => DataSentence.OptionInformation;
        #endregion

    }
}
