/*
 * Wraps a PlanUsblCalViewModel as a wizard page and saves the plan into its config when the wizard
 * moves forward past this page. It subscribes to the parent wizard's LeavingPageForward while
 * active and unsubscribes on deactivation.
 */
using ElleVo.Framework;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.ViewModels
{
    public class PlanUsblCalWizardScreenViewModel : WizardScreen
    {
        public PlanUsblCalWizardScreenViewModel(UsblCalControlConfig calControl)
        {
            PlanUsblCalViewModel = new PlanUsblCalViewModel(calControl);
            DisplayName = PlanUsblCalViewModel.DisplayName;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            (Parent as IWizardWindow).LeavingPageForward += OnLeavingPageForward;
        }

        private void OnLeavingPageForward(object sender, IWizardScreen e)
        {
            // The event fires for whichever page is being left, so only this page's own forward
            // departure triggers a save.
            if (e == this)
            {
                this.Save();
            }
        }

        protected override void OnDeactivate(bool close)
        {
            (Parent as IWizardWindow).LeavingPageForward -= OnLeavingPageForward;
            base.OnDeactivate(close);
        }

        public PlanUsblCalViewModel PlanUsblCalViewModel { get; set; }

        public override void Save()
        {
            PlanUsblCalViewModel.SaveChanges();
        }
    }
}
