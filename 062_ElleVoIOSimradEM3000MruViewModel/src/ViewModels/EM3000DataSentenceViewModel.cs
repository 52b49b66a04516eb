/*
 * Exposes the fields of the held EM3000 sentence as strings for a property grid, grouped under the
 * EM3000 category. Update swaps in the new sentence only when it is an EM3000 sentence; any other
 * type is ignored and the old values stay. Every property reads through the Sentence cast, so each
 * one expects DataSentence to hold an EM3000 sentence.
 */
using System.ComponentModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.SimradEM3000Mru.ViewModels
{
    /// <summary>
    /// Shows the values of the last EM3000 attitude datagram.
    /// </summary>
    [DisplayName("EM3000")]
    public class EM3000DataSentenceViewModel : DataSentenceViewModel
    {
        public EM3000DataSentenceViewModel(EM3000DataSentence sentence) :
            base(sentence)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            // A sentence of another type leaves the displayed values unchanged.
            if (dataSentence is EM3000DataSentence sentence)
            {
                DataSentence = sentence;
            }
        }

        [Browsable(false)]
        public override string Name { get { return "EM3000"; } }

        private EM3000DataSentence Sentence => DataSentence as EM3000DataSentence;

        [Category("EM3000")]
        [DisplayName("Status")]
        public string Status => Sentence.Status.ToString("X2");

        [Category("EM3000")]
        [DisplayName("Roll")]
        [Description("Positive is port up")]
        public string Roll => Sentence.Roll.ToString();

        [Category("EM3000")]
        [DisplayName("Pitch")]
        [Description("Positive is bow up")]
        public string Pitch => Sentence.Pitch.ToString();

        [Category("EM3000")]
        [DisplayName("Heave")]
        [Description("Positive is up")]
        public string Heave => Sentence.Heave.ToString();

        [Category("EM3000")]
        [DisplayName("Heading")]
        public string Heading => Sentence.Heading.ToString();
    }
}
