/*
 * Presents the watch group service's settings and its list of watch groups as one Ok/Cancel
 * dialog, and edits detached view models until the user saves. UpdateFromModel rebuilds the
 * enable-flag wrapper and one embedded WatchGroupConfigViewModel per service group, and keeps the
 * selection by Id where it can. Add and Remove change only the local list. A new group gets a
 * fresh Guid and reaches the service only in SaveChanges. HasChanges and SaveChanges compare the
 * local list with the service's list by Id, and SaveChanges and RevertChanges both end with
 * UpdateFromModel, so the screen mirrors the service again.
 */
namespace ElleVo.WatchRegions.ViewModels
{
    using System;
    using System.Linq;
    using Caliburn.Micro;
    using ElleVo.Common;
    using ElleVo.Common.Helpers;
    using ElleVo.NavViewCore.Guidance;
    using ElleVo.Framework;
    using ElleVo.Framework.ViewModels;
    using ElleVo.WatchRegions.Models;
    using ElleVo.Guidance.Models;

    /// <summary>
    /// Wraps a WatchGroupServiceConfig so the dialog can bind its enable flag. The setter writes
    /// straight into the wrapped object and raises a change notice only when the value really
    /// differs.
    /// </summary>
    internal sealed class WatchGroupServiceConfigViewModel : PropertyChangedBase
    {
        public WatchGroupServiceConfigViewModel(
            WatchGroupServiceConfig config)
        {
            this.Config = config;
        }

        public WatchGroupServiceConfig Config { get; }

        public bool IsEnabled
        {
            get => this.Config.IsEnabled;
            set
            {
                if (this.Config.IsEnabled == value)
                {
                    return;
                }

                this.Config.IsEnabled = value;
                this.NotifyOfPropertyChange(nameof(this.IsEnabled));
            }
        }
    }

    internal sealed class WatchGroupsConfigViewModel : SaveableScreen, IAddRemove
    {
        private readonly IGuidanceObjectService guidanceObjectService;
        private readonly IGuidanceServiceEx guidanceService;

        /// <summary>
        /// Replaced as a whole by every UpdateFromModel. HasChanges and SaveChanges compare its
        /// Config with the service's config through Equals.
        /// </summary>
        private WatchGroupServiceConfigViewModel serviceConfig;

        private WatchGroupConfigViewModel selectedWatchGroup;

        /// <summary>
        /// Child editors are shown inside this dialog, so their own buttons are turned off and this
        /// screen's Ok and Cancel drive saving.
        /// </summary>
        private static WatchGroupConfigViewModel CreateWatchGroupViewModel(
            WatchGroup watchGroup,
            IGuidanceObjectService guidanceObjectService,
            IGuidanceServiceEx guidanceService)
        {
            var viewModel = new WatchGroupConfigViewModel(watchGroup, guidanceObjectService, guidanceService);
            viewModel.DialogButtons = DialogButtons.None;
            return viewModel;
        }

        public WatchGroupsConfigViewModel(
            IWatchGroupService watchGroupService,
            IGuidanceObjectService guidanceObjectService,
            IGuidanceServiceEx guidanceService)
            : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            this.guidanceObjectService = guidanceObjectService;
            this.guidanceService = guidanceService;
            // Only this dependency is null-checked. The two guidance services are passed on to
            // child view models as given.
            this.WatchGroupService = watchGroupService ?? throw new ArgumentNullException();

            this.DisplayName = "Configure Watch Groups";

            // This collection must exist before UpdateFromModel runs below, because
            // UpdateFromModel clears it and fills it.
            this.WatchGroups = new BindableCollection<WatchGroupConfigViewModel>();
            // The buttons view model gets this screen as its IAddRemove target, so its Add and
            // Remove buttons call the Add, CanAdd, Remove and CanRemove methods below.
            this.AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.AddRemove, this);

            this.UpdateFromModel();
        }

        public IWatchGroupService WatchGroupService { get; }

        public WatchGroupServiceConfigViewModel ServiceConfig
        {
            get => this.serviceConfig;
            set
            {
                if (this.serviceConfig == value)
                {
                    return;
                }

                this.serviceConfig = value;
                this.NotifyOfPropertyChange(nameof(this.ServiceConfig));
            }
        }

        public BindableCollection<WatchGroupConfigViewModel> WatchGroups { get; }

        public WatchGroupConfigViewModel SelectedWatchGroup
        {
            get => this.selectedWatchGroup;
            set
            {
                if (this.selectedWatchGroup == value)
                {
                    return;
                }

                this.selectedWatchGroup = value;
                this.NotifyOfPropertyChange(nameof(this.SelectedWatchGroup));
            }
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; }

        /// <summary>
        /// Builds a brand-new WatchGroup around a config with a new Guid and selects it. The
        /// service does not know this group until SaveChanges finds its Id missing there.
        /// </summary>
        public void Add()
        {
            var value = CreateWatchGroupViewModel(
                new WatchGroup(new WatchGroupConfig(Guid.NewGuid()), this.guidanceObjectService, this.guidanceService),
                this.guidanceObjectService,
                this.guidanceService);

            this.WatchGroups.Add(value);
            this.SelectedWatchGroup = value;
        }

        /// <summary>
        /// Both adding and removing are allowed only while Security.IsSupervisor is true.
        /// </summary>
        public bool CanAdd() => Security.IsSupervisor;

        public void Remove()
        {
            if (this.SelectedWatchGroup == null)
            {
                return;
            }

            // Example: with three groups, removing index 2 leaves two and Clamp(1, -1, 1) selects
            // the new last entry. Removing index 0 gives -1, so the selection becomes null even if
            // other groups remain.
            var startIndex = this.WatchGroups.IndexOf(this.SelectedWatchGroup);
            this.WatchGroups.RemoveAt(startIndex);

            // Set the selected index to the entry before the one removed
            startIndex = MathHelpers.Clamp(startIndex - 1, -1, this.WatchGroups.Count - 1);
            this.SelectedWatchGroup = startIndex != -1 ? this.WatchGroups[startIndex] : null;
        }

        public bool CanRemove() => Security.IsSupervisor;

        /// <summary>
        /// Discards local edits. It builds a new service-config wrapper and one child view model
        /// per group now held by the service.
        /// </summary>
        public void UpdateFromModel()
        {
            this.ServiceConfig = new WatchGroupServiceConfigViewModel(
                new WatchGroupServiceConfig(this.WatchGroupService.Config));

            // The Id is captured before Clear, because the old view model objects are gone
            // afterwards and the selection can only be found again by Id.
            var selectedId = this.SelectedWatchGroup?.Id;
            this.WatchGroups.Clear();
            this.WatchGroups.AddRange(
                this.WatchGroupService.WatchGroups.Select(
                    s => CreateWatchGroupViewModel(s, this.guidanceObjectService, this.guidanceService)));

            if (selectedId != null)
            {
                this.SelectedWatchGroup = this.WatchGroups.FirstOrDefault(i => i.Id == selectedId);
            }

            // If there was no selection, or the selected Id is no longer present, the first group
            // is selected. An empty list leaves the selection null.
            if (this.SelectedWatchGroup == null)
            {
                this.SelectedWatchGroup = this.WatchGroups.FirstOrDefault();
            }
        }

        /// <summary>
        /// Per-group edits come from each child's HasChanges. The last clause covers the
        /// service-level settings held in ServiceConfig.
        /// </summary>
        public override bool HasChanges()
        {
            // The count check is what catches a bare add or remove when no group has its own
            // edits; adding one and removing another shows up because the new group's Id is not
            // in the service.
            return this.WatchGroups.Any(i => i.HasChanges())
                   || this.WatchGroups.Count != this.WatchGroupService.WatchGroups.Count
                   || this.WatchGroups.Any(i => this.WatchGroupService.WatchGroups.All(g => g.Id != i.Id))
                   || this.WatchGroupService.Config.Equals(this.ServiceConfig.Config) == false;
        }

        public override void SaveChanges()
        {
            // The service's list is read before any group is added or removed. Removals are then
            // decided against the groups that existed when saving began.
            var oldWatchGroups = this.WatchGroupService.WatchGroups;

            foreach (var watchGroup in this.WatchGroups)
            {
                if (watchGroup.HasChanges())
                {
                    watchGroup.SaveChanges();
                }

                // A group whose Id is not in the old list was created by Add. Its edits have
                // already been saved into its WatchGroup above, so it is handed to the service
                // already configured.
                if (oldWatchGroups.FirstOrDefault(i => i.Id == watchGroup.Id) == null)
                {
                    this.WatchGroupService.AddWatchGroup(watchGroup.WatchGroup);
                }
            }

            // Any old group with no matching Id in the local list was removed in the dialog.
            foreach (var watchGroup in oldWatchGroups)
            {
                if (this.WatchGroups.FirstOrDefault(i => i.Id == watchGroup.Id) == null)
                {
                    this.WatchGroupService.RemoveWatchGroup(watchGroup);
                }
            }

            // The service config is replaced only when the edited wrapper differs from it by
            // Equals.
            if (this.WatchGroupService.Config.Equals(this.ServiceConfig.Config) == false)
            {
                this.WatchGroupService.UpdateConfig(this.ServiceConfig.Config);
            }

            // SaveConfig runs after every add, remove and config update, whether or not anything
            // changed.
            this.WatchGroupService.SaveConfig();

            // Rebuilding afterwards makes HasChanges compare against what the service now holds.
            this.UpdateFromModel();
        }

        /// <summary>
        /// Cancelling just rebuilds every view model from the service, so no edits need to be
        /// undone one by one.
        /// </summary>
        public override void RevertChanges() => this.UpdateFromModel();
    }
}
