/*
 * Exposes a PKMSTSI sentence as read-only rows in four groups: message time, AUV identity and
 * operating system, communication link data ages, and mission settings. Getters read the base
 * class's current DataSentence each time and convert most values with ToString, while Posix, Id
 * and UtmZone keep their numeric types. Categories, display names and descriptions are attributes
 * read through reflection, so renaming a property changes its label wherever no DisplayName is
 * set.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("PKMSTSI")]
    public class PKMSTSIViewModel : DataSentenceViewModel<PKMSTSI>
    {
        private const string auvClass = "Class: H for HUGIN/MUNIN AUV";

        public PKMSTSIViewModel(PKMSTSI value)
            : base(value) { }


        #region NMEA Sentence Properties

        /// <summary>
        /// Hidden from browsable listings so the view model's own name does not appear among the
        /// data rows.
        /// </summary>
        [Browsable(false)]
        public override string Name => "PKMSTSI";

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

        [Category("AUV")]
        [DisplayName("Id")]
        public int Id => DataSentence.Id;

        [Category("AUV")]
        [DisplayName("HuginOS version")]
        public string HuginOsVersion => DataSentence.HuginOsVersion;

        /// <summary>
        /// The mode is the raw letter from the sentence, C or M according to the description.
        /// </summary>
        [Category("AUV")]
        [DisplayName("HuginOS mode")]
        [Description(" C(onfig) or M(ission)")]
        public string HuginOsVMode => DataSentence.HuginOsVMode;

        /// <summary>
        /// Each link age is turned into text with ToString, so its format follows the type of the
        /// value in the sentence.
        /// </summary>
        [Category("COMS")]
        [DisplayName("HiPAP data age")]
        public string HiPapDataAge => DataSentence.HiPapDataAge.ToString();

        [Category("COMS")]
        [DisplayName("ACL/cNODE data age")]
        public string AclDataAge => DataSentence.AclDataAge.ToString();

        [Category("COMS")]
        [DisplayName("ADL data age")]
        public string AdlDataAge => DataSentence.AdlDataAge.ToString();

        [Category("COMS")]
        [DisplayName("RF link data age")]
        public string RfLinkDataAge => DataSentence.RfLinkDataAge.ToString();

        [Category("COMS")]
        [DisplayName("Satellite link data age")]
        public string SatelliteLinkDataAge => DataSentence.SatelliteLinkDataAge.ToString();

        [Category("COMS")]
        [DisplayName("Service link(network) data age")]
        public string ServiceLinkDataAge => DataSentence.ServiceLinkDataAge.ToString();

        [Category("Mission")]
        [DisplayName("Configured UTM Zone")]
        public int UtmZone => DataSentence.UtmZone;

        [Category("Mission")]
        [DisplayName("Remaining mission time")]
        public string RemainingMissionTime => DataSentence.RemainingMissionTime.ToString();
        #endregion

    }
}
