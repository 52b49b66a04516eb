/*
 * Shows the X and Y values of a PSIMSSB Cartesian sentence as lengths in the "Data" category.
 * Update swaps in a newer sentence only when it has the same Cartesian type. Each property reads
 * through a type-checked accessor and returns Length.Invalid when no matching sentence is held.
 */
using System.ComponentModel;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Usbl.ViewModels
{
    [DisplayName("PSIMSSB - Cartesian")]
    public class PsimSsbDataSentenceCartesianViewModel : PsimSsbDataSentenceViewModel
    {
        public PsimSsbDataSentenceCartesianViewModel(PsimSsbDataSentenceCartesian psimSsbDataSentence)
            : base(psimSsbDataSentence)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            // Sentences of any other type are ignored, so the view keeps showing the last
            // Cartesian sentence it received.
            if (dataSentence is PsimSsbDataSentenceCartesian)
            {
                if (dataSentence is PsimSsbDataSentenceCartesian psimSsbDataSentence)
                {
                    DataSentence = psimSsbDataSentence;
                }
            }
        }

        [Browsable(false)]
        public override string Name => "PSIMSSB - Cartesian";

        private PsimSsbDataSentenceCartesian PsimSsbDataSentenceCartesian => DataSentence as PsimSsbDataSentenceCartesian;

        [Category("Data")]
        [DisplayName("X")]
        [Description("Measured X value")]
        public Length X => PsimSsbDataSentenceCartesian == null ? Length.Invalid
                   : new Length(PsimSsbDataSentenceCartesian.UsblData.UsblDataX,PsimSsbDataSentenceCartesian.UsblData.LengthUnit);

        [Category("Data")]
        [DisplayName("Y")]
        [Description("Measured Y value")]
        public Length Y => PsimSsbDataSentenceCartesian == null ? Length.Invalid
            : new Length(PsimSsbDataSentenceCartesian.UsblData.UsblDataY, PsimSsbDataSentenceCartesian.UsblData.LengthUnit);
    }
}
