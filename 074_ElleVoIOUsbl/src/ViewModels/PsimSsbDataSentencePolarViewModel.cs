/*
 * Shows range and bearing from a PSIMSSB polar sentence in the "Data" category. Update replaces
 * the held sentence only with another polar sentence and ignores every other type. The properties
 * return Length.Invalid or Angle.Invalid while no polar sentence is held.
 */
using System.ComponentModel;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Usbl.ViewModels
{
    [DisplayName("PSIMSSB - Polar")]
    public class PsimSsbDataSentencePolarViewModel : PsimSsbDataSentenceViewModel
    {
        public PsimSsbDataSentencePolarViewModel(PsimSsbDataSentencePolar psimSsbDataSentence)
            : base(psimSsbDataSentence)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            // A sentence of another PSIMSSB form leaves the current one in place rather than
            // clearing the display.
            if (dataSentence is PsimSsbDataSentencePolar)
            {
                if (dataSentence is PsimSsbDataSentencePolar psimSsbDataSentence)
                {
                    DataSentence = psimSsbDataSentence;
                }
            }
        }

        [Browsable(false)]
        public override string Name => "PSIMSSB - Polar";


        private PsimSsbDataSentencePolar PsimSsbDataSentencePolar => DataSentence as PsimSsbDataSentencePolar;

        [Category("Data")]
        [DisplayName("Range")]
        [Description("Measured Range")]
        public Length Range => PsimSsbDataSentencePolar == null ? Length.Invalid : PsimSsbDataSentencePolar.UsblData.Range;

        [Category("Data")]
        [DisplayName("Bearing")]
        [Description("Measured Bearing")]
        public Angle Bearing => PsimSsbDataSentencePolar == null ? Angle.Invalid : PsimSsbDataSentencePolar.UsblData.Bearing;
    }
}
