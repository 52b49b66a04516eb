/*
 * Maintains the list of time references in a caller-owned List together with a parallel bindable
 * collection of wrappers for the view. The constructor builds one wrapper per existing entry in
 * list order. AddItem and RemoveItem always change both collections together so that they stay in
 * step. The commands are created lazily, and removal is enabled only while an item is selected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Calculations.PredictedPosition.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;

namespace ElleVo.Calculations.PredictedPosition.ViewModels
{
    internal class TimeReferenceConfigsViewModel : Screen
    {
        /// <summary>
        /// This is the caller's list itself, not a copy, so changes here appear in the owning
        /// config.
        /// </summary>
        private readonly List<TimeReferenceConfig> items;
        private TimeReferenceConfigViewModel selectedItem;
        private RelayCommand addItemCommand;
        private RelayCommand removeItemCommand;

        public TimeReferenceConfigsViewModel(List<TimeReferenceConfig> items)
        {
            this.items = items;

            TimeReferences =
                new BindableCollection<TimeReferenceConfigViewModel>(
                    items.Select(i => new TimeReferenceConfigViewModel(i)));
        }

        public BindableCollection<TimeReferenceConfigViewModel> TimeReferences { get; }

        public TimeReferenceConfigViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                if (selectedItem == value) { return; }
                selectedItem = value;
                NotifyOfPropertyChange(nameof(SelectedItem));
            }
        }

        public ICommand AddItemCommand
        {
            get
            {
                // Created on first access and then reused; adding is always allowed.
                return addItemCommand ?? (addItemCommand = new RelayCommand(
                    param => this.AddItem(),
                    param => true));
            }
        }

        public ICommand RemoveItemCommand
        {
            get
            {
                return removeItemCommand ?? (removeItemCommand = new RelayCommand(
                    param => this.RemoveItem(),
                    param => this.selectedItem != null));
            }
        }

        public void AddItem()
        {
            // Each new entry gets a fresh Guid from NewGuid.
            var config = new TimeReferenceConfig(System.Guid.NewGuid());
            TimeReferenceConfig previousConfig = items.LastOrDefault();
            // The new entry takes the last entry's name passed through IncrementAlphanumeric. With
            // no entries, or when the last name is null or empty, the new entry keeps the name the
            // TimeReferenceConfig constructor gives it.
            if (previousConfig != null && !string.IsNullOrEmpty(previousConfig.Name))
            {
                config.Name = previousConfig.Name.IncrementAlphanumeric();
            }
            items.Add(config);
            TimeReferences.Add(new TimeReferenceConfigViewModel(config));
        }

        public void RemoveItem()
        {
            if (selectedItem == null) { return; }
            // The config is removed from the backing list and its wrapper from the bindable
            // collection, so both collections drop the same entry.
            items.Remove(selectedItem.Config);
            TimeReferences.Remove(selectedItem);
        }
    }
}
