/*
 * Wizard page whose two options write straight into the shared WizardResult, so each choice takes
 * effect as soon as it is made and Save has nothing left to commit.
 */
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.IO.TrdiPD4.Models;

namespace ElleVo.IO.TrdiPD4.ViewModels
{
    class WorkhorseActionWizardScreenViewModel : WizardScreen
    {
        private WizardResult result;

        public WorkhorseActionWizardScreenViewModel(WizardResult result)
        {
            DisplayName = "Actions";

            this.result = result;
        }
        
        /// <summary>
        /// Reads come from result, so the page always shows what the shared result currently holds.
        /// </summary>
        public bool UploadToInstrument
        {
            get { return result.UploadToInstrument; }
            set
            {
                result.UploadToInstrument = value;
                NotifyOfPropertyChange(() => UploadToInstrument);
            }
        }
        public bool StartPinging
        {
            get { return result.StartPinging; }
            set
            {
                result.StartPinging = value;
                NotifyOfPropertyChange(() => StartPinging);
            }
        }
        public override void Save()
        {
        }
    }
}
