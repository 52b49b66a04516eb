using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;

namespace ElleVo.Framework.ViewModels
{
    /// <summary>
    /// Shows its pages one at a time with Back, Next, Finish and Cancel. A page must be valid and
    /// its OnLeaving must succeed before the wizard moves forward or finishes; Finish closes the
    /// dialog with true, Cancel with false.
    /// </summary>
    public class ConfigurationWizardViewModel : Conductor<AsyncConfigurationWizardPageViewModel>.Collection.OneActive
    {
        public ConfigurationWizardViewModel(IEnumerable<AsyncConfigurationWizardPageViewModel> pages)
        {
            Items.AddRange(pages);
        }

        private int CurrentIndex => Items.IndexOf(ActiveItem);

        public bool CanMoveBack => CurrentIndex > 0;

        public bool CanMoveNext => CurrentIndex >= 0 && CurrentIndex < Items.Count - 1;

        public bool CanFinish => CurrentIndex == Items.Count - 1;

        protected override async void OnActivate()
        {
            base.OnActivate();
            if (ActiveItem == null && Items.Any())
                await ShowPage(Items[0]);
        }

        public async Task MoveNext()
        {
            if (!CanMoveNext || !ActiveItem.IsValid() || !await ActiveItem.OnLeaving())
                return;
            await ShowPage(Items[CurrentIndex + 1]);
        }

        public async Task MoveBack()
        {
            if (CanMoveBack)
                await ShowPage(Items[CurrentIndex - 1]);
        }

        public async Task Finish()
        {
            if (ActiveItem != null && (!ActiveItem.IsValid() || !await ActiveItem.OnLeaving()))
                return;
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }

        private async Task ShowPage(AsyncConfigurationWizardPageViewModel page)
        {
            ActivateItem(page);
            await page.OnArriving();
            NotifyOfPropertyChange(() => CanMoveBack);
            NotifyOfPropertyChange(() => CanMoveNext);
            NotifyOfPropertyChange(() => CanFinish);
        }
    }
}
