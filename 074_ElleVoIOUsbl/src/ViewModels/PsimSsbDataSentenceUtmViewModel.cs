/*
 * Shows Northing and Easting from a PSIMSSB UTM sentence in the "Data" category. Update takes only
 * UTM sentences and ignores the rest. Both values come from the sentence's projected 2D position
 * and fall back to Length.Invalid when no UTM sentence is held.
 */
using System.ComponentModel;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Usbl.ViewModels
{
    [DisplayName("PSIMSSB - UTM")]
    public class PsimSsbDataSentenceUtmViewModel : PsimSsbDataSentenceViewModel
    {
        public PsimSsbDataSentenceUtmViewModel(PsimSsbDataSentenceUtm psimSsbDataSentence)
            : base(psimSsbDataSentence)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is PsimSsbDataSentenceUtm)
            {
                // A non-UTM sentence leaves DataSentence unchanged, so the last UTM fix remains
                // visible.
                if (dataSentence is PsimSsbDataSentenceUtm psimSsbDataSentence)
                {
                    DataSentence = psimSsbDataSentence;
                }
            }
        }

        [Browsable(false)]
        public override string Name => "PSIMSSB - UTM";

        private PsimSsbDataSentenceUtm PsimSsbDataSentenceUtm => DataSentence as PsimSsbDataSentenceUtm;

        [Category("Data")]
        [DisplayName("Northing")]
        [Description("Measured Northing")]
        public Length Northing => PsimSsbDataSentenceUtm == null ? Length.Invalid : PsimSsbDataSentenceUtm.UsblData.Projected2D.Northing;

        [Category("Data")]
        [DisplayName("Easting")]
        [Description("Measured Easting")]
        public Length Easting => PsimSsbDataSentenceUtm == null ? Length.Invalid : PsimSsbDataSentenceUtm.UsblData.Projected2D.Easting;
    }
}
