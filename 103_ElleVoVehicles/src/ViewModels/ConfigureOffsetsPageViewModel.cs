/*
 * Edits a vehicle's offset locations as a list of per-offset configuration view models, with the
 * add and remove buttons calling back into this class through IAddRemove. Assigning the private
 * Vehicle property rebuilds that list from the vehicle and restores the selection by Id, and both
 * SaveChanges and RevertChanges work by assigning it again. SelectedItem and SelectedItems both
 * feed SelectedItemVM, the editor the view binds to. Edits stay in the list until SaveChanges
 * sends every item's DTO to the vehicle. HasChanges compares the list with the vehicle's offsets,
 * and deactivating the page reverts any pending edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Vehicles.Models;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;

namespace ElleVo.Vehicles.ViewModels
{
    /// <summary>
    /// Encapsulates vehicle offset location configuration
    /// </summary>
    public class ConfigureOffsetsPageViewModel : SaveableScreen, IAddRemove
    {
        /// <summary>
        /// The model the list is built from and saved back to; assigned through the Vehicle
        /// property so the list is rebuilt with it.
        /// </summary>
        private Vehicle vehicle;

        /// <summary>
        /// Multiple selection from the view; setting it clears the single selection.
        /// </summary>
        private IEnumerable<OffsetLocationConfigurationViewModel> selectedItems;
        private OffsetLocationConfigurationViewModel selectedItem;
        /// <summary>
        /// Current editor: either the single selected item or a multi-item wrapper. It is never set
        /// back to null once assigned.
        /// </summary>
        private IOffsetLocationConfigurationViewModel selectedItemVM;

        /// <summary>
        /// OffsetLocations must be created before Vehicle is assigned, because the Vehicle setter
        /// clears and fills that collection.
        /// </summary>
        public ConfigureOffsetsPageViewModel(Vehicle vehicle, DialogButtons dialogButtons = DialogButtons.Ok | DialogButtons.Cancel) : base(dialogButtons)
        {
            DisplayName = LocalizedResources.Strings.StaticOffsetsPageTitle;

            OffsetLocations = new ObservableCollection<OffsetLocationConfigurationViewModel>();

            Vehicle = vehicle;

            // Passes this page as the IAddRemove target, so the buttons call CanAdd, Add,
            // CanRemove and Remove below.
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add|AddRemoveButtons.Remove, this);
        }

        protected override void OnDeactivate(bool close)
        {
            // After deactivation any unsaved edits are dropped, so the next activation shows the
            // vehicle's stored offsets again.
            base.OnDeactivate(close);

            // clear pending changes if any
            if (HasChanges())
                RevertChanges();
        }

        /// <summary>
        /// Can the view model be changed interactively
        /// </summary>
        public bool IsEnabled
        {
            // IsEnabled and IsReadOnly are always opposites, both taken from the supervisor flag.
            get { return Security.IsSupervisor; }
        }

        /// <summary>
        /// Are the settings read-only
        /// </summary>
        public bool IsReadOnly 
        { 
            get { return !Security.IsSupervisor; }
        }
        #region Settings

        private Vehicle Vehicle
        {
            get => vehicle;
            set
            {
                vehicle = value;

                // The old selection is kept before the rebuild because the new view models are new
                // instances. The match below is therefore made by DTO Id, not by reference.
                OffsetLocationConfigurationViewModel currentlySelected = selectedItem;

                // Clear collection or else new and changed offsets will be merged with existing offsets
                OffsetLocations.Clear();

                foreach (var offsetLocation in vehicle.OffsetLocations)
                {
                    // Each offset gets a fresh view model from its current configuration, so
                    // unsaved edits held by the old view models are discarded.
                    OffsetLocations.Add(new OffsetLocationConfigurationViewModel(offsetLocation.GetConfiguration()));
                }

                // Set to previous selection if any
                if (currentlySelected != null)
                {
                    // If the selected offset with Id X still exists, the new view model with Id X
                    // is selected. If it is gone, the selection becomes null.
                    SelectedItem = OffsetLocations.FirstOrDefault(i => i.DTO.Id == currentlySelected.DTO.Id);
                }
                else
                {
                    // With no previous selection the first offset is selected, or null when the
                    // vehicle has none.
                    SelectedItem = OffsetLocations.FirstOrDefault();
                }
            }
        }

        public ObservableCollection<OffsetLocationConfigurationViewModel> OffsetLocations { get; protected set; }

        public IEnumerable<OffsetLocationConfigurationViewModel> SelectedItems
        {
            get => selectedItems;
            set
            {
                // Reference comparison, so any new enumerable instance replaces the editor even if
                // it holds the same items.
                if (value != selectedItems)
                {
                    selectedItems = value;
                    // Cleared through the field, not the setter, so no SelectedItem or
                    // SelectedItemVisibility change notification is raised here.
                    selectedItem = null;
                    SelectedItemVM = new MultiOffsetLocationConfigurationViewModel(selectedItems);
                }
            }
        }

        public OffsetLocationConfigurationViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                if (value != selectedItem)
                {
                    selectedItem = value;
                    // The selected item is itself the editor. A null selection leaves the previous
                    // editor in place because the SelectedItemVM setter ignores null.
                    SelectedItemVM = selectedItem;
                    NotifyOfPropertyChange(nameof(SelectedItem));
                    NotifyOfPropertyChange(nameof(SelectedItemVisibility));
                }
            }
        }
        
        public IOffsetLocationConfigurationViewModel SelectedItemVM
        {
            get => selectedItemVM;
            set
            {
                // Null is ignored, so clearing the selection does not clear the editor.
                if (value != null)
                {
                    selectedItemVM = value;
                    NotifyOfPropertyChange(nameof(SelectedItemVM));
                }
            }
        }

        public Visibility SelectedItemVisibility
        {
            get
            {
                // Depends only on the single selection. After a multiple selection it reads as
                // Collapsed.
                if (selectedItem == null)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        #endregion

        #region Save

        public override bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// The current editor is saved first, then each item with pending edits, so the DTOs
        /// collected below already hold those edits.
        /// </summary>
        public override void SaveChanges()
        {
            List<OffsetLocationDTO> offsets = new List<OffsetLocationDTO>();

            if (selectedItemVM != null)
                selectedItemVM.Save();

            foreach (OffsetLocationConfigurationViewModel item in OffsetLocations)
            {
                if (item.CanSave)
                    item.Save();

                // Every item's DTO is added whether or not it changed. The list passed on holds
                // exactly the offsets shown, so removed items are left out and added ones are
                // included.
                offsets.Add(item.DTO);
            }

            vehicle.UpdateOffsetConfig(offsets);

            // Update view model to be everything that comes out of the offset locations store
            Vehicle = vehicle;

            // Raised after the rebuild, once the list again mirrors the vehicle.
            vehicle.NotifyConfigChanged();
        }

        public override void RevertChanges()
        {
            // Reassigning the same vehicle rebuilds every view model from the stored offsets.
            Vehicle = vehicle;
        }

        /// <summary>
        /// Example: the vehicle has 3 offsets and one was removed in the list, so the counts 2 and
        /// 3 differ and the result is true. An added item has a new Guid not found among the
        /// vehicle's offsets, so the loop also returns true.
        /// </summary>
        public override bool HasChanges()
        {
            var offsets = vehicle.OffsetLocations;

            // Check for any items removed or checked
            if (OffsetLocations.Count() != offsets.Count())
                return true;

            // Covers edits made through the multi-item editor, which is not itself in the list.
            if (SelectedItemVM != null && SelectedItemVM.CanSave)
                return true;

            foreach (OffsetLocationConfigurationViewModel item in OffsetLocations)
            {
                // Check any item has been saved
                // Do this first, in case save has been called on the multi configuration
                if (item.CanSave)
                    return true;

                // Check for a new item
                var offset = offsets.FirstOrDefault(o => o.Id == item.DTO.Id);
                // No stored offset has this Id, so the item was added on this page.
                if (offset == null)
                    return true;
            }

            return false;
        }

        #endregion

        #region Configuration Management

        /// <summary>
        /// Gets command to delete selected offset
        /// </summary>
        public ICommand DeleteItemCommand
        {
            get
            {
                // Created once on first read and reused after that.
                if (deleteItemCommand == null)
                    deleteItemCommand = new RelayCommand(param => DeleteItem(), param => CanDeleteItem());
                return deleteItemCommand;
            }
        }
        private RelayCommand deleteItemCommand;

        /// <summary>
        /// Deletes the selected offset, if any
        /// </summary>
        private void DeleteItem()
        {
            // Unlike Remove, this leaves the selection pointing at the removed item.
            if (selectedItem != null)
                OffsetLocations.Remove(selectedItem);
        }

        /// <summary>
        /// Returns true if an offset is selected and can be deleted
        /// </summary>
        private bool CanDeleteItem()
        {
            return selectedItem != null;
        }

        #endregion

        #region IAddRemove

        public bool CanRemove()
        {
            return selectedItem != null;
        }

        /// <summary>
        /// Only the list changes here; the vehicle is updated when SaveChanges runs.
        /// </summary>
        public void Remove()
        {
            // Remove from list
            // Rely on change detection to update model
            if (selectedItem != null)
            {
                // Example: with 3 items, removing index 2 leaves Count 2, so the index is clamped
                // to 1. Removing the only item gives index -1, so the selection becomes null.
                var index = OffsetLocations.IndexOf(selectedItem);
                OffsetLocations.Remove(selectedItem);
                
                // Select a sensible item
                if (index >= OffsetLocations.Count)
                    index = OffsetLocations.Count - 1;

                if (index >= 0)
                    SelectedItem = OffsetLocations[index];
                else
                    SelectedItem = null;
            }
        }

        public bool CanAdd()
        {
            return true;
        }

        /// <summary>
        /// The new offset gets a fresh Guid and the outline colour. If any item exists, it copies
        /// the selected one, or else the last one, keeping the new Id and an incremented name.
        /// </summary>
        public void Add()
        {
            // Add new item
            // Inherit from the last offset
            OffsetLocation newOffset = new OffsetLocation(Guid.NewGuid()) { DefaultColor = vehicle.ObjectGraphics2D.Config.OutlineConfig.Color };
            var lastOffset = selectedItem ?? OffsetLocations.LastOrDefault();
            if (lastOffset != null)
            {
                // Inherit configuration from last item
                var dto = new OffsetLocationDTO(lastOffset.DTO).WithId(newOffset.Id);
                dto.Name = dto.Name.IncrementAlphanumeric();
                newOffset.SetConfiguration(dto);
            }

            // The view model is built from the new offset's configuration. The vehicle does not
            // get this offset until SaveChanges.
            OffsetLocationConfigurationViewModel vm = new OffsetLocationConfigurationViewModel(newOffset.GetConfiguration());
            OffsetLocations.Add(vm);
            SelectedItem = vm;
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

        #endregion
    }
}
