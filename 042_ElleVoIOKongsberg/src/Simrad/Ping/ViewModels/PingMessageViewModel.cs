using System.ComponentModel;
using ElleVo.IO.Kongsberg.Simrad.Ping.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Kongsberg.Simrad.Ping.ViewModels
{
    [DisplayName("Simrad Ping")]
    internal class PingMessageViewModel : DataSentenceViewModel
    {
        public PingMessageViewModel(PingMessage message) : base(message, null)
        {
        }

        /// <summary>
        /// Sentences of any other type are ignored, so the view keeps showing the last PingMessage.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is PingMessage message)
            {
                DataSentence = message;
            }
        }

        [Browsable(false)]
        public override string Name => "Simrad Ping";
    }
}
