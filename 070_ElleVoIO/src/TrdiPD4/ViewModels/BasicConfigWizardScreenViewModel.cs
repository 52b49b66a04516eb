/*
 * Wizard page that edits the shared InstrumentState through an InstrumentStateViewModel and
 * commits the edits on Save. While the page is active, it listens for the parent WizardWindow
 * arriving at a page going forward. When this page is the target, it reverts the edit copy from
 * the model, so changes other pages made to the shared state show up.
 */
using ElleVo.Framework;
using ElleVo.IO.TrdiPD4.Models;

namespace ElleVo.IO.TrdiPD4.ViewModels
{
    class BasicConfigWizardScreenViewModel : WizardScreen
    {
        public BasicConfigWizardScreenViewModel(InstrumentState state)
        {
            DisplayName = "Basic Configuration";
            InstrumentStateViewModel = new InstrumentStateViewModel(state);
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            if (Parent is WizardWindow)
            {
                (Parent as WizardWindow).ArrivingAtPageForward += ArrivingAtThisPage;
            }
        }

        private void ArrivingAtThisPage(object sender, IWizardScreen e)
        {
            // The event fires for every page, so only arrivals at this screen trigger a revert.
            if (e == this)
            {
                InstrumentStateViewModel.RevertChanges();
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // Unsubscribing here matches the subscription in OnActivate, so repeated activations
            // do not stack handlers and revert more than once.
            base.OnDeactivate(close);

            if (Parent is WizardWindow)
            {
                (Parent as WizardWindow).ArrivingAtPageForward -= ArrivingAtThisPage;
            }
        }

        public InstrumentStateViewModel InstrumentStateViewModel { get; set; }

        public override void Save()
        {
            InstrumentStateViewModel.SaveChanges();
        }
    }
}
