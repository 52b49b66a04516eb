/*
 * Presents a PARO depth data sentence for display as a single reading string, and lets Update
 * replace the held sentence with a newer one of the same type.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DisplayName("PARO Depth")]
    public class ParoDataSentenceViewModel : DataSentenceViewModel
    {
        public ParoDataSentenceViewModel(ParoDataSentence paroDataSentence)
            : base(paroDataSentence)
        { }

        public override void Update(DataSentence dataSentence)
        {
            // Any non-PARO sentence is ignored and the current one is kept.
            if (dataSentence is ParoDataSentence paroDataSentence)
            {
                DataSentence = paroDataSentence;
            }
        }

        [Browsable(false)]
        public override string Name => "PARO Depth";

        private ParoDataSentence ParoDataSentence => DataSentence as ParoDataSentence;

        /// <summary>
        /// Rounds the reading to three decimals and appends the unit after a space, e.g. a reading
        /// of 12.3456 becomes "12.346" followed by the unit's text.
        /// </summary>
        [Category("Data"), DisplayName("Reading"), Description("Reading")]
        public string Reading => $"{ParoDataSentence.Reading.ToString("0.000")} {ParoDataSentence.ParoUnit.ToString()}";
    }
}
