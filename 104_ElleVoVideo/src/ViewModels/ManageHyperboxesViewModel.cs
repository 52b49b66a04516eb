/*
 * Presents the hyperbox listings of a HyperboxManager as editable per-listing view models and lets
 * administrators add or remove listings. Boxes is kept in step with the manager through its Added
 * and Removed events, so Add and Remove only call the manager and the handlers update the list.
 * Saving and reverting are delegated to each listing view model that reports changes, and saving
 * then notifies the manager once.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.Video.Models;

namespace ElleVo.Video.ViewModels
{
    class ManageHyperboxesViewModel : SaveableScreen, IAddRemove
    {
        public ManageHyperboxesViewModel(HyperboxManager manager, DialogButtons buttons = DialogButtons.OkCancelApply) :
            base(buttons)
        {
            DisplayName = "Manage Hyperboxes";
            this.manager = manager;
            Boxes = new BindableCollection<HyperboxListingViewModel>();
            foreach (var box in manager.Items)
            {
                Boxes.Add(new HyperboxListingViewModel(box));
            }

            // These subscriptions are dropped only when the screen closes; a deactivation without
            // close keeps Boxes tracking the manager.
            this.manager.Added += OnAdded;
            this.manager.Removed += OnRemoved;
            SelectedItem = Boxes.FirstOrDefault();
            // Add and Remove buttons are shown, with this screen passed as the IAddRemove target.
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Remove | AddRemoveButtons.Add, this);
            
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            if (close)
            {
                manager.Added -= OnAdded;
                manager.Removed -= OnRemoved;
            }
        }

        private void OnRemoved(object sender, EventArgs<HyperboxListing> e)
        {
            // Finds the wrapper whose Model is == to the removed listing; a listing with no
            // wrapper is ignored.
            var vm = Boxes.FirstOrDefault(s => s.Model == e.Value);
            if (vm != null)
            {
                Boxes.Remove(vm);
            }
        }

        private void OnAdded(object sender, EventArgs<HyperboxListing> e)
        {
            Boxes.Add(new HyperboxListingViewModel(e.Value));
        }

        /// <summary>
        /// View model collection of hyperboxes currently available/selectable
        /// </summary>
        public BindableCollection<HyperboxListingViewModel> Boxes { get; }


        private HyperboxListingViewModel selectedItem;

        /// <summary>
        /// Currently selected item
        /// </summary>
        public HyperboxListingViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                // Assigning the same item again raises no change notification.
                if (Equals(value, selectedItem)) return;
                selectedItem = value;
                NotifyOfPropertyChange(nameof(SelectedItem));
            }
        }

        public override bool HasChanges()
        {
            return Boxes.Any(s => s.HasChanges());
        }

        public override void SaveChanges()
        {
            foreach (var box in Boxes)
            {
                if (box.HasChanges())
                    box.SaveChanges();
            }

            // The manager is notified after every save, even when no box had changes.
            manager.NotifyConfigChanged();
        }

        public override void RevertChanges()
        {
            foreach (var box in Boxes)
            {
                if (box.HasChanges())
                {
                    box.RevertChanges();
                }
            }
        }


        /// <summary>
        /// Remove disabled if at lower rank or no selection
        /// </summary>
        public bool CanRemove()
        {
            return Security.IsAdministrator && SelectedItem != null;
        }

        /// <summary>
        /// Remove currently selected item, if possible
        /// </summary>
        public void Remove()
        {
            // Precondition: SelectedItem is non-null, as CanRemove requires; Boxes loses the entry
            // through OnRemoved.
            manager.RemoveListing(SelectedItem.Model);
        }

        /// <summary>
        /// Lower ranked users cannot add
        /// </summary>
        public bool CanAdd()
        {
            return Security.IsAdministrator;
        }

        /// <summary>
        /// Add new item to collection
        /// </summary>
        public void Add()
        {
            // Each new listing gets a fresh Guid and shows up in Boxes through OnAdded, not by
            // being added here.
            manager.AddListing(new HyperboxListing(Guid.NewGuid()));
        }

        private readonly HyperboxManager manager;
        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; }
    }
}
