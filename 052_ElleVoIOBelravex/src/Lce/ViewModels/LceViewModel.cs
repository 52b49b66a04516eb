/*
 * Shows the latest LCE sentence in a property grid: Update swaps in each new LceDataSentence, and
 * Counter, Speed and Tension read the current sentence and format each value with ToString.
 */
using System.ComponentModel;
using ElleVo.IO.Belravex.Lce.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Belravex.Lce.ViewModels
{
    /// <summary>
    /// Property-grid page of the last LCE line: counter, speed and tension.
    /// </summary>
    [DisplayName("LCE")]
    internal class LceViewModel : DataSentenceViewModel
    {
        public LceViewModel(LceDataSentence lceDataSentence) : base(lceDataSentence)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            // Sentences of other types are ignored, so the page keeps showing the last LCE values.
            if (dataSentence is LceDataSentence lceDataSentence)
            {
                DataSentence = lceDataSentence;
            }
        }

        /// <summary>
        /// Hidden from the grid so only the three readings appear.
        /// </summary>
        [Browsable(false)]
        public override string Name => "Belravex LCE";

        private LceDataSentence LceDataSentence => DataSentence as LceDataSentence;

        [DisplayName("Counter")]
        public string Counter => LceDataSentence.Counter.ToString();

        [DisplayName("Speed")]
        public string Speed => LceDataSentence.Speed.ToString();

        [DisplayName("Tension")]
        public string Tension => LceDataSentence.Tension.ToString();
    }
}
