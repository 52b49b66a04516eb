/*
 * Shows the hyperbox endpoints taken from the HyperboxManager and hosts a HyperboxControlViewModel
 * for whichever listing is selected, built from that listing's Uri. Selecting a listing rebuilds
 * ControlVM, so there is only ever one editor, for the current endpoint. HasChanges, SaveChanges,
 * RevertChanges and SaveChangesAsync forward to ControlVM. Each does nothing when ControlVM is
 * null, as it is when the manager has no items.
 */
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Video.Models;

namespace ElleVo.Video.ViewModels
{
    class MultiHyperboxControlViewModel : AsyncSaveableScreen
    {
        public MultiHyperboxControlViewModel(HyperboxManager manager, DialogButtons buttons = DialogButtons.OKCancel | DialogButtons.Apply) : base(buttons)
        {
            DisplayName = "Configure Hyperbox";
            // One listing is made per manager item, in manager order. With no items,
            // FirstOrDefault gives null and the setter returns early because null equals the null
            // field, so ControlVM stays null.
            HyperboxListings = new BindableCollection<HyperboxListingViewModel>(manager.Items.Select(
                s => new HyperboxListingViewModel(s)));
            SelectedListing = HyperboxListings.FirstOrDefault();
        }

        public BindableCollection<HyperboxListingViewModel> HyperboxListings { get; }
        private HyperboxListingViewModel selectedListing;

        public HyperboxListingViewModel SelectedListing
        {
            get => selectedListing;
            set
            {
                if (Equals(
                    value,
                    selectedListing))
                {
                    return;
                }

                selectedListing = value;
                // This runs before the notification, so a view reacting to SelectedListing already
                // finds the new ControlVM. Unsaved edits in the previous ControlVM are lost when
                // it is replaced.
                InitControlVM();

                NotifyOfPropertyChange(() => SelectedListing);
            }
        }

        private void InitControlVM()
        {
            // Clearing the selection leaves the previous ControlVM in place rather than nulling
            // it.
            if (selectedListing == null)
            {
                return;
            }

            var config = new HyperboxSettings
            {
                ApiEndPoint = selectedListing.Uri
            };

            ControlVM = new HyperboxControlViewModel(config, DialogButtons.None);
        }

        private HyperboxControlViewModel controlVM;

        public HyperboxControlViewModel ControlVM
        {
            get => controlVM;
            set
            {
                if (Equals(
                    value,
                    controlVM))
                {
                    return;
                }

                controlVM = value;
                NotifyOfPropertyChange(() => ControlVM);
            }
        }

        public override bool HasChanges()
        {
            return ControlVM != null && ControlVM.HasChanges();
        }

        public override void SaveChanges()
        {
            if (ControlVM != null)
            {
                ControlVM.SaveChanges();
            }
        }

        public override void RevertChanges()
        {
            if (ControlVM != null)
            {
                ControlVM.RevertChanges();
            }
        }

        public override async Task SaveChangesAsync()
        {
            if (ControlVM != null)
            {
                await ControlVM.SaveChangesAsync();
            }
        }
    }

}
