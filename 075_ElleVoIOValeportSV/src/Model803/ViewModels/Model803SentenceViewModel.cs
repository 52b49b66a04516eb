/*
 * Wraps a Model803DataSentence for property browsing. Update replaces the held sentence only with
 * another Model803DataSentence. The SpeedX and SpeedY getters then read that sentence through a
 * typed cast and turn each value into text.
 */
using System.ComponentModel;
using ElleVo.IO.ValeportSV.Model803.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.ValeportSV.Model803.ViewModels
{
    /// <summary>
    /// Shows the two speed components of the last Model 803 sentence, as received.
    /// </summary>
    [DisplayName("Model 803")]
    public class Model803SentenceViewModel : DataSentenceViewModel
    {
        public Model803SentenceViewModel(Model803DataSentence sentence) :
            base(sentence)
        {
        }

        /// <summary>
        /// Any other sentence type is ignored, so the shown speeds stay those of the last Model 803
        /// sentence.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is Model803DataSentence sentence)
            {
                DataSentence = sentence;
            }
        }

        /// <summary>
        /// Browsable(false) hides Name from property browsing, so only the speed rows are listed.
        /// </summary>
        [Browsable(false)]
        public override string Name { get { return "Model 803"; } }

        /// <summary>
        /// Casts the base class's DataSentence back to the Model 803 type, giving both speed
        /// getters typed access.
        /// </summary>
        private Model803DataSentence Model803DataSentence
        {
            get { return DataSentence as Model803DataSentence; }
        }

        [Category("Model 803")]
        [DisplayName("Speed X")]
        public string SpeedX
        {
            // The value is shown through its own ToString, without a unit or a fixed number
            // format.
            get { return Model803DataSentence.SpeedX.ToString(); }
        }

        [Category("Model 803")]
        [DisplayName("Speed Y")]
        public string SpeedY
        {
            get { return Model803DataSentence.SpeedY.ToString(); }
        }
    }
}
