/*
 * Shows an S90Message in the observation views through the DataSentenceViewModel base, which holds
 * the current sentence.
 */
using System.ComponentModel;
using Caliburn.Micro;
using ElleVo.IO.Kongsberg.S90.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Kongsberg.S90.ViewModels
{
    [DisplayName("Simarad 90")]
    internal class S90MessageViewModel : DataSentenceViewModel
    {
         public S90MessageViewModel(S90Message message) : base(message, null)
         {
         }
         
         public override void Update(DataSentence dataSentence)
         {
             // Sentences of any other type, or null, are ignored, so the last S90 message stays on
             // display.
             if (dataSentence is S90Message message)
             {
                 DataSentence = message;
             }
         }

         [Browsable(false)]
         public override string Name => "Simrad 90";

         private S90Message S90Message => DataSentence as S90Message;
    }
}
