/*
 * Shows the two coordinates of a PSIMSSB radians sentence as plain text in the "Data" category.
 * Update accepts only radians sentences. With no matching sentence both properties show "N/A"
 * instead of an invalid unit value.
 */
using System.ComponentModel;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Usbl.ViewModels
{
    [DisplayName("PSIMSSB - Radians")]
    public class PsimSsbDataSentenceRadiansViewModel : PsimSsbDataSentenceViewModel
    {
        public PsimSsbDataSentenceRadiansViewModel(PsimSsbDataSentenceRadians psimSsbDataSentence)
            : base(psimSsbDataSentence)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is PsimSsbDataSentenceRadians)
            {
                // Any other sentence type is dropped and the previous radians sentence stays
                // displayed.
                if (dataSentence is PsimSsbDataSentenceRadians psimSsbDataSentence)
                {
                    DataSentence = psimSsbDataSentence;
                }
            }
        }

        [Browsable(false)]
        public override string Name => "PSIMSSB - Radians";

        private PsimSsbDataSentenceRadians PsimSsbDataSentenceRadians => DataSentence as PsimSsbDataSentenceRadians;

        [Category("Data")]
        [DisplayName("Latitude")]
        [Description("Measured Latitude in radians")]
        public string Latitude => PsimSsbDataSentenceRadians == null ? "N/A" : PsimSsbDataSentenceRadians.UsblData.UsblDataX.ToString();

        [Category("Data")]
        [DisplayName("Longitude")]
        [Description("Measured Longitude in radians")]
        public string Longitude => PsimSsbDataSentenceRadians == null ? "N/A" : PsimSsbDataSentenceRadians.UsblData.UsblDataY.ToString();
    }
}
