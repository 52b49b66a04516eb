/*
 * Editable list of the query setups held by a QuickFixConfig, shown with Revert and OK buttons
 * plus add and remove controls. The list is rebuilt from fixConfig.QueryConfigs on construction,
 * on each activation and on revert. Each rebuild replaces all item view models and drops unsaved
 * additions, removals and item edits. Adding or removing marks the list as changed, and HasChanges
 * also asks each item for its own changes. SaveChanges first saves every item, then replaces
 * fixConfig.QueryConfigs with new configs built from the items' Config objects.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.DataArchive.QuickFix.Models;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    class QuickFixQuerySetupsViewModel : SaveableScreen, IAddRemove
    {
        private IHaveDataSources dataSourcesSource;
        private QuickFixConfig fixConfig;
        private readonly ISaveable parentSaveable;
        private QuickFixQuerySetupViewModel selectedItem;
        /// <summary>
        /// Set by Add and by a successful Remove. It is cleared only by SaveChanges and
        /// RevertChanges.
        /// </summary>
        private bool listChanged = false;

        public QuickFixQuerySetupsViewModel(ISaveable parentSaveable, IHaveDataSources dataSourcesSource, QuickFixConfig fixConfig)
            : base(DialogButtons.RevertOk)
        {
            this.dataSourcesSource = dataSourcesSource;
            this.fixConfig = fixConfig;
            this.parentSaveable = parentSaveable;
            this.DisplayName = "Query Setups";
            this.AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.AddRemove, this);
            this.Items = new BindableCollection<QuickFixQuerySetupViewModel>();

            UpdateFromModel();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // The rebuild also runs on every activation, so returning to this screen shows only
            // what fixConfig currently holds.
            UpdateFromModel();
        }

        private void UpdateFromModel()
        {
            Items.Clear();

            foreach (var config in fixConfig.QueryConfigs)
            {
                Items.Add(new QuickFixQuerySetupViewModel(parentSaveable, dataSourcesSource, config));
            }

            // After a rebuild the last setup is selected. If there are no setups, the selection is
            // null.
            SelectedItem = Items.LastOrDefault();
        }

        public BindableCollection<QuickFixQuerySetupViewModel> Items { get; set; }

        public QuickFixQuerySetupViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                NotifyOfPropertyChange(nameof(SelectedItem));
            }
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

        #region IAddRemove

        public void Add()
        {
            // The new config goes into the list only. fixConfig is untouched until SaveChanges
            // rebuilds QueryConfigs.
            QuickFixQueryConfig newConfig = new QuickFixQueryConfig() { Name = "Query" };
            QuickFixQuerySetupViewModel vm = new QuickFixQuerySetupViewModel(parentSaveable, dataSourcesSource, newConfig);
            Items.Add(vm);
            listChanged = true;
        }

        public bool CanAdd()
        {
            return true;
        }

        public bool CanRemove()
        {
            // A null selection disables Remove. Add is always enabled.
            return SelectedItem != null;
        }
        #endregion

        public override bool HasChanges()
        {
            if (listChanged)
            {
                return true;
            }

            if(Items.Any(s=> s.HasChanges()))
            {
                return true;
            }

            return false;
        }

        public void Remove()
        {
            // Items.Remove returns false when the selection is not in the list, for example when
            // it is null, so listChanged is only set by an actual removal.
            if (Items.Remove(SelectedItem))
            {
                listChanged = true;
            }
            // The first remaining setup is selected, or null once the list is empty.
            SelectedItem = Items.FirstOrDefault();
        }

        public override void RevertChanges()
        {
            listChanged = false;
            UpdateFromModel();
        }

        public override void SaveChanges()
        {
            listChanged = false;
            foreach (QuickFixQuerySetupViewModel itemModel in Items)
            {
                // Items save first, so each Config holds its edits before it is copied below.
                itemModel.SaveChanges();
            }

            // The stored list takes the order of Items. It holds a new QuickFixQueryConfig for
            // each item, so removed setups disappear from fixConfig here.
            fixConfig.QueryConfigs = Items.Select(s => new QuickFixQueryConfig(s.Config)).ToList();
        }
    }
}
