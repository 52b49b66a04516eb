/*
 * Wraps a TSS440 sentence for the view, exposing only its name; Update replaces the held sentence
 * only when given another Tss440DataSentence.
 */
using ElleVo.IO.Tss.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.ComponentModel;

namespace ElleVo.IO.Tss.ViewModels
{
    [DisplayName("TSS440")]
    public class Tss440DataSentenceViewModel : DataSentenceViewModel
    {
        public Tss440DataSentenceViewModel(Tss440DataSentence Tss440) : base(Tss440)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            // Other sentence types or null are ignored, so the previous sentence stays.
            if (dataSentence is Tss440DataSentence Tss440)
            {
                DataSentence = Tss440;
            }
        }

        [Browsable(false)]
        public override string Name { get { return "TSS440"; } }

        private Tss440DataSentence Tss440DataSentence
        {
            get { return DataSentence as Tss440DataSentence; }
        } 


    }
}
