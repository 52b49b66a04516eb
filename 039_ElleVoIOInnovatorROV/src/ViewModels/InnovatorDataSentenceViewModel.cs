using System.ComponentModel;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.InnovatorROV.ViewModels
{
    /// <summary>
    /// Property grid model for one Innovator sentence: its Data category lists the decoded values.
    /// </summary>
    [DisplayName("Innovator")]
    public class InnovatorDataSentenceViewModel : DataSentenceViewModel
    {
        public InnovatorDataSentenceViewModel(InnovatorDataSentence dataSentence)
            : base(dataSentence, null)
        {
        }

        /// <summary>
        /// Only a InnovatorDataSentence replaces the shown data; other sentences leave the last values in the grid.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is InnovatorDataSentence sentence)
            {
                DataSentence = sentence;
            }
        }

        [Browsable(false)]
        public override string Name => "Innovator";

        private InnovatorDataSentence Sentence => DataSentence as InnovatorDataSentence;

        [Category("Data")]
        [DisplayName("Heading")]
        public Angle Heading => Sentence.Heading;

        [Category("Data")]
        [DisplayName("Depth")]
        public Length Depth => Sentence.Depth;

        [Category("Data")]
        [DisplayName("Altitude")]
        public Length Altitude => Sentence.Altitude;

        [Category("Data")]
        [DisplayName("Pitch")]
        public Angle Pitch => Sentence.Pitch;

        [Category("Data")]
        [DisplayName("Roll")]
        public Angle Roll => Sentence.Roll;
    }
}
