/*
 * Edits a StaticProfile through a working copy, localProfile, and shows one
 * StaticProfileItemViewModel per item of that copy in Items. Add and Remove are driven by
 * AddRemoveButtonsViewModel through IAddRemove, and they change localProfile and Items together so
 * the two lists stay in step. SaveChanges commits the changed item view models and then copies
 * localProfile into profile. RevertChanges reverses this and rebuilds Items.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.AdcpProfiler.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;

namespace ElleVo.AdcpProfiler.ViewModels
{
    class StaticProfileSettingsViewModel : SaveableScreen, Framework.IAddRemove
    {
        private readonly StaticProfile profile;
        private StaticProfile localProfile;
        private StaticProfileItemViewModel selectedItem;

        /// <summary>
        /// By default the dialog offers OK and Apply together with Cancel.
        /// </summary>
        public StaticProfileSettingsViewModel(StaticProfile profile, Framework.DialogButtons buttons = Framework.DialogButtons.OkApply | Framework.DialogButtons.Cancel)
            : base(buttons)
        {
            DisplayName = "Edit Static Profile";
            this.profile = profile;
            Items = new BindableCollection<StaticProfileItemViewModel>();
            // The working copy comes from the StaticProfile copy constructor. Items below wraps
            // the items of this copy, not those of profile.
            this.localProfile = new StaticProfile(profile);
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(Framework.AddRemoveButtons.Add | Framework.AddRemoveButtons.Remove, this);
            Items.AddRange(localProfile.Items.Select<StaticProfileItem, StaticProfileItemViewModel>(s => new StaticProfileItemViewModel(s) { SaveOnDeactivate = true }));
            // SelectedItem is null when the profile has no items, and that disables Remove.
            SelectedItem = Items.FirstOrDefault();

        }
        public String Name
        {
            get { return localProfile.Name; }
            set
            {

                localProfile.Name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }
        public Geographic2D Location
        {
            get { return localProfile.Location; }
            set
            {
                localProfile.Location = value;
                NotifyOfPropertyChange(() => Location);
            }
        }
       

        public BindableCollection<StaticProfileItemViewModel> Items { get; set; }

        public StaticProfileItemViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem != value)
                {
                    selectedItem = value;
                    NotifyOfPropertyChange(nameof(SelectedItem));
                }
            }
        }

        public override bool HasChanges()
        {
            // The item view models are asked first. Only if none of them reports changes does the
            // profile's own Equals decide, for example on a changed Name.
            if (Items.Any(s => s.HasChanges()))
            {
                return true;
            }

            return !profile.Equals(this.localProfile);
        }

        public override void SaveChanges()
        {
            // Only changed items are saved, and all of this happens before profile.UpdateFrom
            // copies localProfile back.
            foreach (var i in Items)
            {
                if (i.HasChanges())
                {
                    i.SaveChanges();
                }
            }

            profile.UpdateFrom(this.localProfile);
        }

        /// <summary>
        /// Items are reverted before the profile is restored. Items is then rebuilt from the
        /// restored localProfile, so added or removed entries are undone as well.
        /// </summary>
        public override void RevertChanges()
        {
            foreach (var i in Items)
            {
                if (i.HasChanges())
                {
                    i.RevertChanges();
                }
            }
            this.localProfile.UpdateFrom(profile);
            Items.Clear();
            Items.AddRange(localProfile.Items.Select<StaticProfileItem, StaticProfileItemViewModel>(s => new StaticProfileItemViewModel(s) { SaveOnDeactivate = true }));
            SelectedItem = Items.FirstOrDefault();
            Refresh();
        }

        #region IAddRemove
        public bool CanRemove()
        {
            return SelectedItem != null;
        }
        public void Remove()
        {
            // Precondition: CanRemove is true. The item is removed from localProfile and from
            // Items in the same step, so the two stay aligned. The last remaining item is then
            // selected, or null when none remain.
            localProfile.Remove(SelectedItem.Model);
            this.Items.Remove(SelectedItem);
            SelectedItem = Items.LastOrDefault();
        }

        public bool CanAdd()
        {
            // Adding is always allowed.
            return true;
        }

        public void Add()
        {
            // The new item is appended to both lists, and SelectedItem is left unchanged. Unlike
            // the view models built in the constructor and in RevertChanges, this one does not set
            // SaveOnDeactivate.
            var item = new StaticProfileItem();
            localProfile.Add(item);
            this.Items.Add(new StaticProfileItemViewModel(item));

        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; }
        #endregion

    }

}
