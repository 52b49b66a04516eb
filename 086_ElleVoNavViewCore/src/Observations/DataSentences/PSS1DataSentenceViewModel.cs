/*
 * Presents a PSS1 data sentence for display. Heading, pitch and roll are shown as angle strings,
 * and depth and altitude as elevation strings. Each string is formatted on every read from the
 * sentence currently held. Update swaps in a newer sentence, so every property reflects the latest
 * one passed.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DisplayName("PSS1 String")]
    public class PSS1DataSentenceViewModel : DataSentenceViewModel
    {
        public PSS1DataSentenceViewModel(PSS1DataSentence pss1DataSentence)
            : base(pss1DataSentence)
        { }

        public override void Update(DataSentence dataSentence)
        {
            // Sentences of any other type are ignored, leaving the held sentence unchanged.
            if (dataSentence is PSS1DataSentence pss1DataSentence)
            {
                this.DataSentence = pss1DataSentence;
            }
        }
        [Browsable(false)]
        public override string Name => "PSS1";

        /// <summary>
        /// Typed view of the base class's sentence; every display property below reads through it.
        /// </summary>
        private PSS1DataSentence PSS1DataSentence => DataSentence as PSS1DataSentence;

        [Category("Data"), DisplayName("Heading"), Description("Heading")]
        public string Heading => PSS1DataSentence.Heading.ToDisplayAngleString();

        [Category("Data"), DisplayName("Pitch"), Description("Pitch")]
        public string Pitch => PSS1DataSentence.Pitch.ToDisplayAngleString();

        [Category("Data"), DisplayName("Roll"), Description("Roll")]
        public string Roll => PSS1DataSentence.Roll.ToDisplayAngleString();

        [Category("Data"), DisplayName("Depth"), Description("Depth")]
        public string Depth => PSS1DataSentence.Depth.ToDisplayElevationString();

        [Category("Data"), DisplayName("Altitude"), Description("Altitude")]
        public string Altitude => PSS1DataSentence.Altitude.ToDisplayElevationString();
    }
}
