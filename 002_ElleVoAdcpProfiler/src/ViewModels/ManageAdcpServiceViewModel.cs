/*
 * Floating pane listing the profiles held by an IAdcpService and letting users add or remove them.
 * The list is filled from the service at construction and then kept in step through the service's
 * Added and Removed events. Those handlers are unhooked and the list cleared when the pane closes.
 * Adding goes through a one-page wizard chosen by the Continuous or Static parameter from the
 * add/remove buttons. A new profile reaches the list only through the Added event after
 * service.Add, and removal likewise relies on the Removed event.
 */
using Caliburn.Micro;
using ElleVo.AdcpProfiler.Models;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Configuration.License;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Framework.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal class ManageAdcpServiceViewModel : Tool, IAddRemoveParam
    {
        /// <summary>
        /// These strings are both the parameters registered on the add button and the values Add
        /// compares against.
        /// </summary>
        private static string ContinuousParam = "Continuous";
        private static string StaticParam = "Static";
        readonly IAdcpService service;
        readonly IAppConfiguration config;

        AdcpProfileViewModel selectedItem;

        public ManageAdcpServiceViewModel(IAdcpService service)
        {
            config = IoC.Get<IAppConfiguration>();
            this.service = service;
            DisplayName = "Manage ADCP Logging";
            Items = new BindableCollection<AdcpProfileViewModel>();
            AddRemoveButtonsViewModel = new AddRemoveButtonsParametersViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);
            AddRemoveButtonsViewModel.AddParameter(ContinuousParam);
            AddRemoveButtonsViewModel.AddParameter(StaticParam);
            service.Added += OnAdded;
            service.Removed += OnRemoved;
            foreach (var profile in service.Items)
            {
                var newViewModel = AdcpProfileViewModelFactory.CreateViewModel(profile);
                Items.Add(newViewModel);
            }
            // Selects the first profile, or null when the service holds none.
            SelectedItem = Items.FirstOrDefault();
        }

        protected override void OnDeactivate(bool close)
        {
            // The base runs first; on close the handlers are then unhooked so the service no
            // longer updates this list.
            base.OnDeactivate(close);
            if (close)
            {
                service.Added -= OnAdded;
                service.Removed -= OnRemoved;
                Items.Clear();
            }
        }

        public bool IsEnabled
        {
            get { return service.IsFeatureLicensed; }
        }

        public BindableCollection<AdcpProfileViewModel> Items { get; set; }

        public AdcpProfileViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                NotifyOfPropertyChange("SelectedItem");
            }
        }

        public Boolean CanRemove()
        {
            // Remove reads selectedItem without a null test, so this check is what keeps it
            // non-null.
            return Security.IsAdministrator && SelectedItem != null;
        }

        public void Remove()
        {
            var profile = selectedItem.Model;
            var result = ElleVo.Framework.MessageBox.Show("Are you sure you wish to remove this ADCP profiler (" + profile.Name + ") from the service?",
                                         "Confirm", ElleVo.Framework.MessageBoxButton.YesNo, ElleVo.Framework.MessageBoxImage.Warning);
            // Any result other than No goes on to removal.
            if (result == ElleVo.Framework.MessageBoxResult.No) return;
            // The list is not changed here; OnRemoved updates it when the service raises Removed.
            service.Remove(profile);
        }

        public bool CanAdd(string type)
        {
            // The type parameter is ignored: a supervisor may add either kind.
            return Security.IsSupervisor;
        }

        public void Add(string type)
        {
            if (type == ContinuousParam)
            {
                // Each profile gets a new Guid and a placeholder name before the wizard opens.
                var continuousProfile = new RealTimeContinuousProfile(Guid.NewGuid(), config) { Name = "New ADCP Profiler" };

                var wizard = IoC.Get<WizardWindow>();
                wizard.DisplayName = "New ADCP Profiler Wizard";
                wizard.AddPages(new List<WizardScreen>{new ContinuousProfileSettingsWizardViewModel(continuousProfile)});

                // A null dialog result counts as cancel, and the new profile is then discarded.
                if ((DialogHelper.ShowDialog(wizard,
                        settings: new Dictionary<string, object> { { "SizeToContent", SizeToContent.WidthAndHeight } })).GetValueOrDefault())
                {
                    // The wizard saves its pages into the profile before Load and Add, so the
                    // service receives the edited settings.
                    wizard.Save();
                    continuousProfile.Load();
                    service.Add(continuousProfile);
                }
            }
            else if (type == StaticParam)
            {
                var staticProfile = new StaticProfile(Guid.NewGuid()) { Name = "New Static Profile" };

                var wizard = IoC.Get<WizardWindow>();
                wizard.DisplayName = "New ADCP Static Profile Wizard";
                // Static profiles use the attributes page, which edits only the name.
                wizard.AddPages(new List<WizardScreen> { new ContinuousProfileAttributesWizardViewModel(staticProfile) });

                if ((DialogHelper.ShowDialog(wizard, 
                        settings: new Dictionary<string, object> { { "SizeToContent", SizeToContent.WidthAndHeight } })).GetValueOrDefault())
                {
                    wizard.Save();
                    staticProfile.Load();
                    service.Add(staticProfile);
                }
            }
        }

        public AddRemoveButtonsParametersViewModel AddRemoveButtonsViewModel { get; }

        private void OnAdded(object sender, EventArgs<IAdcpProfile> e)
        {
            // Profiles added by any caller appear here and become the selection.
            var newViewModel = AdcpProfileViewModelFactory.CreateViewModel(e.Value);
            Items.Add(newViewModel);
            SelectedItem = newViewModel;
        }

        private void OnRemoved(object sender, EventArgs<IAdcpProfile> e)
        {
            // Matched by reference to the model; if no entry matches, the list is unchanged but
            // the selection still moves.
            var removed = Items.FirstOrDefault(s => s.Model == e.Value);
            if (removed != null) Items.Remove(removed);
            // Selection moves to the last remaining entry, or null once the list is empty.
            SelectedItem = Items.LastOrDefault();
        }

        public override PaneLocation PreferredLocation
        {
            get { return ElleVo.Framework.Services.PaneLocation.Floating; }
        }
    }
}
