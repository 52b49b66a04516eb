/*
 * Shows the projected position carried by a PSIMLBP UTM sentence as read-only values in the
 * "PSIMLBP" category. Each property reads the held sentence through a type-checked accessor and
 * falls back to Length.Invalid when no UTM sentence is present.
 */
using System.ComponentModel;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.DataSentences;

namespace ElleVo.IO.Usbl.ViewModels
{
    public class PsimLbpDataSentenceUtmViewModel : PsimLbpDataSentenceViewModel
    {
        public PsimLbpDataSentenceUtmViewModel(PsimLbpDataSentenceUtm psimLbpDataSentence)
            : base(psimLbpDataSentence)
        {
        }

        [Browsable(false)]
        public override string Name => "PSIMLBP";

        /// <summary>
        /// Yields null when the base's DataSentence is null or of another type, which is what the
        /// properties below test for.
        /// </summary>
        private PsimLbpDataSentenceUtm PsimLbpDataSentenceUtm => DataSentence as PsimLbpDataSentenceUtm;

        [Category("PSIMLBP")]
        [DisplayName("Northing")]
        [Description("Measured Northing")]
        public Length Northing => PsimLbpDataSentenceUtm == null ? Length.Invalid : PsimLbpDataSentenceUtm.UsblData.Projected2D.Northing;

        [Category("PSIMLBP")]
        [DisplayName("Easting")]
        [Description("Measured Easting")]
        public Length Easting => PsimLbpDataSentenceUtm == null ? Length.Invalid : PsimLbpDataSentenceUtm.UsblData.Projected2D.Easting;
    }
}
