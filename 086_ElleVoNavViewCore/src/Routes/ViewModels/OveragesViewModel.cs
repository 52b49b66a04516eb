/*
 * Manages the overages that belong to a parent IWithOverage, wrapping each one in its own
 * OverageViewModel. Adding or removing an overage changes the parent's Overages collection at once
 * and sets hasChanged. Field edits stay inside each child until SaveChanges or RevertChanges is
 * passed down to the children that report changes. The add and remove buttons call back into this
 * class through IAddRemove.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.NavViewCore.LocalizedResources;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
    public class OveragesViewModel : SaveableScreen, IAddRemove
    {
        /// <summary>
        /// Owns the Overages collection that Add and Remove change directly.
        /// </summary>
        private IWithOverage parent;
        private OverageViewModel selectedOverageVM;
        /// <summary>
        /// Set by Add and Remove, because those structural changes do not show up in any child's
        /// HasChanges.
        /// </summary>
        private bool hasChanged;

        public OveragesViewModel(IWithOverage parent) : base(DialogButtons.OkApplyCancel)
        {
            this.parent = parent;
            OverageViewModels = new ObservableCollection<OverageViewModel>();
            foreach (Overage overage in parent.Overages)
            {
                OverageViewModels.Add(new OverageViewModel(overage));
            }
            // Selecting the first entry, or null when the parent has none, decides whether
            // CanRemove allows a removal.
            SelectedOverageVM = OverageViewModels.FirstOrDefault(); // might be null
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.AddRemove, this);
            AddRemoveButtonsViewModel.AddToolTipContent = Strings.AddOverageLoop;
            AddRemoveButtonsViewModel.RemoveToolTipContent = Strings.RemoveOverageLoop;
        }


        public ObservableCollection<OverageViewModel> OverageViewModels { get; set; }
        public OverageViewModel SelectedOverageVM
        {
            get
            {
                return selectedOverageVM;
            }
            set
            {
                selectedOverageVM = value; ;
                NotifyOfPropertyChange(nameof(SelectedOverageVM));
            }
        }


        #region IPersistChanges
        public override bool HasChanges()
        {
            // A pending add or remove counts as a change even when every child matches its
            // overage.
            if (hasChanged) { return true; }
            foreach (var overageVM in OverageViewModels) 
            {
                if (overageVM.HasChanges()) { return true; }    
            }
            return false;
        }

        public override void SaveChanges()
        {
            // this is a structural change (i.e., parent is then recalculating), so clear the flag
            foreach (var overageVM in OverageViewModels)
            {
                // Checking HasChanges first skips children that have nothing to write.
                if (overageVM.HasChanges()) { overageVM.SaveChanges(); }
            }
            hasChanged = false;
        }

        public override void RevertChanges()
        {
            foreach (var overageVM in OverageViewModels)
            {
                if (overageVM.HasChanges()) { overageVM.RevertChanges(); }
            }
            // Clearing the flag does not undo an add or a remove. The parent's collection keeps
            // those changes, and only the remaining children's fields are reverted.
            hasChanged = false;
        }
        #endregion


        #region IAddRemove

        public bool CanRemove() => SelectedOverageVM != null;

        public void Remove()
        {
            // Nothing changes unless the user answers Yes.
            if (MessageBox.Show("This will remove the selected Overage loop. Are you sure you wish to continue?", "Confirm Overage", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // remove from parent
                Overage overage = this.SelectedOverageVM.Overage;
                OverageViewModels.Remove(this.SelectedOverageVM);
                parent.Overages.Remove(overage);
                hasChanged = true;

                // don't dispose overage as it may get re-assigned to parent from elsewhere
            }
        }

        public bool CanAdd() => true;

        /// <summary>
        /// The new overage starts with default values. Its view model is built and added before the
        /// overage joins the parent, and it is then selected, so CanRemove becomes true.
        /// </summary>
        public void Add()
        {
            Overage overage = new Overage();
            OverageViewModels.Add(new OverageViewModel(overage));

            //add to parent
            parent.Overages.Add(overage);
            SelectedOverageVM = OverageViewModels.Last();

            hasChanged = true;
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel {  get; set; }
        #endregion
    }
}
