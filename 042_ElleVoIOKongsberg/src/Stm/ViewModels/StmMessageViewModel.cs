using System.ComponentModel;
using ElleVo.IO.Kongsberg.Stm.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Kongsberg.Stm.ViewModels
{
    [DisplayName("MS1000 STM")]
    internal class StmMessageViewModel : DataSentenceViewModel
    {
        public StmMessageViewModel(StmMessage message) : base(message, null)
        {
        }

        /// <summary>
        /// Sentences of any other type are ignored, so the view keeps showing the last StmMessage.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is StmMessage message)
            {
                DataSentence = message;
            }
        }

        [Browsable(false)]
        public override string Name => "MS1000 STM";
    }
}
