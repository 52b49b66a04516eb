/*
 * Edit screen for the item list of a generic strategy. The caller's tags list is the working set:
 * LoadFromModel clears it and refills it with copies of the strategy's items. Each
 * GenericItemViewModel edits one of those copies directly. Add and Remove change tags and Items
 * together. SaveChanges copies tags into a fresh copy of the strategy, applies that copy to the
 * strategy and reloads, so the working set is again a set of fresh copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Reports;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.NavViewCore.DataToObs.Models;

namespace ElleVo.NavViewCore.DataToObs.ViewModels
{
    public class GenericItemSetupViewModel : SaveableScreen, IAddRemove
    {
        private readonly GenericStrategyConfig strategy;
        private GenericStrategyConfig local;
        /// <summary>
        /// Shared with the caller and rewritten on every load.
        /// </summary>
        private readonly List<GenericItemConfig> tags;
        private GenericItemViewModel selectedItem;

        public GenericItemSetupViewModel(GenericStrategyConfig strategy, List<GenericItemConfig> tags)
            : base(DialogButtons.Revert | DialogButtons.Save)
        {
            this.strategy = strategy;
            local = new GenericStrategyConfig(strategy);
            this.tags = tags;
            Items = new BindableCollection<GenericItemViewModel>();
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(
                AddRemoveButtons.Remove | AddRemoveButtons.Add, this);

            FieldTypes = new BindableCollection<FieldDefinitionDataType>
                (ImportSettings.GetDefaultTypes());

            LoadFromModel();
        }

        public BindableCollection<FieldDefinitionDataType> FieldTypes { get; }

        public BindableCollection<GenericItemViewModel> Items { get; set; }

        public GenericItemViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(value, selectedItem)) return;
                selectedItem = value;
                NotifyOfPropertyChange(nameof(SelectedItem));
            }
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

        public bool CanRemove()
        {
            return SelectedItem != null;
        }

        public void Remove()
        {
            if (SelectedItem == null) return;

            tags.Remove(SelectedItem.Config);
            // Example: removing index 2 of 3 selects the new Items[1]. Removing index 0 gives -1
            // after the decrement, so no new item is selected.
            var ind = Items.IndexOf(SelectedItem);
            Items.RemoveAt(ind);
            ind -= 1;
            var nextInd = ind.Clamp(-1, Items.Count - 1);
            if (nextInd != -1)
            {
                SelectedItem = Items[nextInd];
            }
        }

        public bool CanAdd() => true;

        public void Add()
        {
            // CreateNext receives the last item's config, or null when the list is empty.
            var newConfig = GenericItemConfig.CreateNext(Items.LastOrDefault()?.Config);
            tags.Add(newConfig);
            var newVm = new GenericItemViewModel(newConfig, FieldTypes);
            Items.Add(newVm);
        }

        public override bool HasChanges()
        {
            // Compares tags item by item with the strategy's list, using the equality of the item
            // configs.
            return !tags.SequenceEqual(strategy.ItemConfigList);
        }

        public override void SaveChanges()
        {
            // Copied into a new list because LoadFromModel clears tags right after.
            local.ItemConfigList = new List<GenericItemConfig>(tags);
            strategy.UpdateFrom(local);
            LoadFromModel();
        }

        private void LoadFromModel()
        {
            // Taking a new copy each time discards any earlier working state.
            local = new GenericStrategyConfig(strategy);
            Items.Clear();
            tags.Clear();
            tags.AddRange(local.ItemConfigList.Select(i => new GenericItemConfig(i)));
            Items.AddRange(tags
                .Select(i => new GenericItemViewModel(i, FieldTypes)));
        }

        public override void RevertChanges()
        {
            LoadFromModel();
        }
    }
}
