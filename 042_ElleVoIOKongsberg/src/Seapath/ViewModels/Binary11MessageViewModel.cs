using System.ComponentModel;
using ElleVo.IO.Kongsberg.Seapath.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Kongsberg.Seapath.ViewModels
{
    [DisplayName("Seapath Binary 11")]
    internal class Binary11MessageViewModel : DataSentenceViewModel
    {
        public Binary11MessageViewModel(Binary11Message message) : base(message, null)
        {
        }

        /// <summary>
        /// Sentences of any other type are ignored, so the view keeps showing the last Binary11Message.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is Binary11Message message)
            {
                DataSentence = message;
            }
        }

        [Browsable(false)]
        public override string Name => "Seapath Binary 11";
    }
}
