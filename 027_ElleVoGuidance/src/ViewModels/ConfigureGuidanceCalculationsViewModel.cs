/*
 * Master-detail screen over the calculations held by a persistent guidance service. Items lists
 * them, and SelectedItem picks one and builds an embedded editor for it through
 * ConfigureGuidanceCalculationViewModel.Create; SaveChanges, HasChanges and RevertChanges act only
 * on that current editor. The screen subscribes to the service's add and remove events while a
 * service is attached, and it detaches on close. Add, duplicate and remove commands are limited to
 * supervisors. Adding shows an add-calculation editor in place of the detail view, while
 * duplicating and removing go through the service, and the event handlers refresh the list and
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Events;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.Framework;
using ElleVo.Guidance.LocalizedResources;

namespace ElleVo.Guidance.ViewModels
{
    class ConfigureGuidanceCalculationsViewModel : SaveableScreen
    {
        private IPersistentGuidanceServiceEx guidanceService;
        private GuidanceCalculation selectedItem;
        private SaveableScreen selectedItemVM;

        public ConfigureGuidanceCalculationsViewModel(IPersistentGuidanceServiceEx guidanceService, DialogButtons buttons = DialogButtons.OK | DialogButtons.Apply | DialogButtons.Cancel)
            : base(buttons)
        {
            // A null service is rejected here; the setter below still accepts null, which is how
            // closing detaches.
            if (guidanceService == null)
                throw new ArgumentNullException();

            DisplayName = Strings.ConfigureGuidanceCalculations;

            GuidanceService = guidanceService;
        }

        public IPersistentGuidanceServiceEx GuidanceService
        {
            get
            {
                return guidanceService;
            }
            protected set
            {
                // Handlers are moved from the old service to the new one, so reassigning the same
                // service, as RevertChanges does, does not subscribe twice.
                if (guidanceService != null)
                {
                    guidanceService.ItemAdded -= OnGuidanceItemAdded;
                    guidanceService.ItemRemoved -= OnGuidanceItemRemoved;
                }

                guidanceService = value;

                NotifyOfPropertyChange(() => Items);

                if (guidanceService != null)
                {
                    // Selecting the first calculation builds its editor at once; with an empty
                    // service this is null and no editor is shown.
                    SelectedItem = Items.FirstOrDefault();

                    guidanceService.ItemAdded += OnGuidanceItemAdded;
                    guidanceService.ItemRemoved += OnGuidanceItemRemoved;
                }
            }
        }

        public IEnumerable<GuidanceCalculation> Items
        {
            get
            {
                // Returns the service's collection itself on each read; it is empty while no
                // service is attached, for example after close.
                if (guidanceService == null)
                    return Enumerable.Empty<GuidanceCalculation>();

                var items =                     guidanceService.Items;

                return items;
            }
        }

        public GuidanceCalculation SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                if (value != selectedItem)
                {
                    selectedItem = value;
                    if (selectedItem != null)
                    {
                        // Each selection gets a freshly built editor with no dialog buttons, since
                        // it sits inside this screen, which has its own OK, Apply and Cancel.
                        SelectedItemVM = ConfigureGuidanceCalculationViewModel.Create(selectedItem, DialogButtons.None);
                    }
                    else
                    {
                        SelectedItemVM = null;
                    }
                    NotifyOfPropertyChange(() => SelectedItem);
                }
            }
        }

        public SaveableScreen SelectedItemVM
        {
            get
            {
                return selectedItemVM;
            }
            set
            {
                if (value != selectedItemVM)
                {
                    if (selectedItemVM != null)
                    {
                        // The outgoing editor is deactivated and closed here, and this setter does
                        // not save it, so a selection change does not write its pending edits.
                        selectedItemVM.TryDeactivate(true);
                    }                   
                    selectedItemVM = value;
                    if (selectedItemVM != null)
                    {
                        selectedItemVM.TryActivate();
                    }
                    NotifyOfPropertyChange(() => SelectedItemVM);
                }
            }
        }

        void OnGuidanceItemAdded(object sender, EventArgs<GuidanceCalculation> e)
        {
            NotifyOfPropertyChange(() => Items);
            // Whatever the service reports as added becomes the selection, so a duplicate added
            // through the service is selected when the service reports it.
            SelectedItem = e.Value;
        }

        void OnGuidanceItemRemoved(object sender, EventArgs<GuidanceCalculation> e)
        {
            // Only the removal of the selected calculation moves the selection, to the first
            // remaining item or to null when none remain.
            if (SelectedItem == e.Value)
            {
                SelectedItem = Items.FirstOrDefault();
            }
            NotifyOfPropertyChange(() => Items);
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // Clearing the service on close detaches both event handlers.
                GuidanceService = null;
            }

            base.OnDeactivate(close);
        }

        ICommand addGuidanceCalculationCommand;

        public ICommand AddGuidanceCalculationCommand
        {
            get
            {
                return addGuidanceCalculationCommand ?? (addGuidanceCalculationCommand = new RelayCommand(param => AddGuidanceCalculation(), param => CanAddGuidanceCalculation()));
            }
        }

        void AddGuidanceCalculation()
        {
            // Clearing the selection closes the current editor before the add editor replaces it.
            SelectedItem = null;

            SelectedItemVM = new AddGuidanceCalculationViewModel(guidanceService, DialogButtons.None);
        }

        bool CanAddGuidanceCalculation()
        {
            return Common.Security.IsSupervisor;
        }

        ICommand duplicateGuidanceCalculationCommand;

        public ICommand DuplicateGuidanceCalculationCommand
        {
            get
            {
                return duplicateGuidanceCalculationCommand ?? (duplicateGuidanceCalculationCommand = new RelayCommand(param => DuplicateGuidanceCalculation(), param => CanDuplicateGuidanceCalculation()));
            }
        }

        void DuplicateGuidanceCalculation()
        {
            if (SelectedItem == null)
                return;

            // The copy gets a new identifier; a null result adds nothing.
            var item = selectedItem.CreateDuplicate(Guid.NewGuid());
            if (item != null)
            {
                guidanceService.AddItem(item);
            }
        }

        bool CanDuplicateGuidanceCalculation()
        {
            return Common.Security.IsSupervisor && SelectedItem != null;
        }

        ICommand removeGuidanceCalculationCommand;

        public ICommand RemoveGuidanceCalculationCommand
        {
            get
            {
                return removeGuidanceCalculationCommand ?? (removeGuidanceCalculationCommand = new RelayCommand(param => RemoveGuidanceCalculation(), param => CanRemoveGuidanceCalculation()));
            }
        }

        void RemoveGuidanceCalculation()
        {
            if (!CanRemoveGuidanceCalculation())
                return;

            if (MessageBox.Show("This will remove the selected guidance calculation", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                return;

            // Selection falls back to the first remaining calculation; if the removal handler
            // already did this, the setter sees no change.
            guidanceService.RemoveItem(selectedItem);
            SelectedItem = Items.FirstOrDefault();
        }

        bool CanRemoveGuidanceCalculation()
        {
            var item = SelectedItem;
            // Only supervisors may remove, and system calculations can't be removed at all.
            return Common.Security.IsSupervisor && item != null && !item.IsSystemGuidance;
        }

        public override void SaveChanges()
        {
            if (selectedItemVM != null && selectedItemVM.HasChanges())
            {
                selectedItemVM.SaveChanges();
            }
        }

        public override bool HasChanges()
        {
            return selectedItemVM != null && selectedItemVM.HasChanges();
        }

        public override void RevertChanges()
        {
            // Clearing the selection closes the current editor without saving it. Reassigning the
            // same service then selects the first calculation again with a new editor built from
            // the stored values, so the previous selection is not kept.
            SelectedItem = null;
            GuidanceService = guidanceService;
        }
    }
}
