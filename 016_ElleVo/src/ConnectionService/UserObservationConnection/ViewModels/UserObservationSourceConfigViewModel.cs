/*
 * Dialog screen that edits a working config for one UserObservationSource. UpdateFromModel builds
 * a new UserObservationSourceConfig from the source's config and wraps each observation config in
 * a row view model. SaveChanges hands the working config to the source's UpdateConfig, and
 * HasChanges compares it with the source's config through Equals. While the screen is open it
 * listens to ConfigChanged and rebuilds from the model on its own dispatcher, keeping the selected
 * row by Id.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.ConnectionService.UserObservationConnection.Models;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using System.Windows.Threading;
using ElleVo.Common.Extensions;

namespace ElleVo.ConnectionService.UserObservationConnection.ViewModels
{
    internal sealed class UserObservationSourceConfigViewModel : SaveableScreen, IAddRemove
    {
        private readonly UserObservationSource userObservationSource;
        private readonly Dispatcher dispatcher;
        private UserObservationConfigViewModel selectedObservation;

        public UserObservationSourceConfigViewModel(
            UserObservationSource userObservationSource, DialogButtons dialogButtons) : base(dialogButtons)
        {
            this.userObservationSource = userObservationSource ?? throw new ArgumentNullException();

            DisplayName = "Configure User Observations";
            // Captured at construction, so ConfigChanged handling runs on the dispatcher that
            // created this screen.
            dispatcher = Dispatcher.CurrentDispatcher;

            Observations = new BindableCollection<UserObservationConfigViewModel>();

            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(
                AddRemoveButtons.Add | AddRemoveButtons.Remove, this);

            UpdateFromModel();
        }

        public UserObservationSourceConfig SourceConfig { get; private set; }

        public string Name
        {
            get => SourceConfig.Name;
            set
            {
                if (SourceConfig.Name == value)
                    return;

                SourceConfig.Name = value;

                NotifyOfPropertyChange();
            }
        }

        public BindableCollection<UserObservationConfigViewModel> Observations { get; }

        public UserObservationConfigViewModel SelectedObservation
        {
            get => selectedObservation;
            set
            {
                if (selectedObservation == value)
                    return;

                selectedObservation = value;

                NotifyOfPropertyChange();
            }
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; }

        public void Add()
        {
            // The new config gets a fresh Id and a default name. It goes into both the config list
            // and the rows, so Remove can later find it by Id.
            var config = new UserObservationConfig();
            SourceConfig.UserObservations.Add(config);

            var viewModel = CreateUserObservationConfigViewModel(config);
            Observations.Add(viewModel);

            SelectedObservation = viewModel;
        }

        public bool CanAdd()
        {
            // Only supervisors may add or remove observations.
            return Security.IsSupervisor;
        }

        public void Remove()
        {
            if (SelectedObservation == null)
                return;

            var config = SourceConfig.UserObservations.FirstOrDefault(i => i.Id == SelectedObservation.Id);
            if (config != null)
                SourceConfig.UserObservations.Remove(config);

            // Selection moves to the previous row, or to the first row when the removed row was
            // first. For example, removing index 0 of three rows gives Min(Max(-1,0), 1) = 0. A
            // result of -1 means no rows are left, and then the selection is not changed.
            var s = Observations.IndexOf(SelectedObservation);
            Observations.RemoveAt(s);
            s = Math.Min(Math.Max(s - 1, 0), Observations.Count - 1);
            if (s != -1)
                SelectedObservation = Observations[s];
        }

        public bool CanRemove()
        {
            return Security.IsSupervisor;
        }

        protected override void OnInitialize()
        {
            userObservationSource.ConfigChanged += OnUserObservationSourceConfigChanged;
            base.OnInitialize();
        }

        protected override void OnDeactivate(bool close)
        {
            // The handler is removed only on close, so a deactivated but still open screen keeps
            // updating from the model.
            if (close)
                userObservationSource.ConfigChanged -= OnUserObservationSourceConfigChanged;

            base.OnDeactivate(close);
        }

        private void OnUserObservationSourceConfigChanged(object sender, EventArgs e)
        {
            dispatcher.InvokeWithoutBlocking(UpdateFromModel);
        }

        public void UpdateFromModel()
        {
            SourceConfig = new UserObservationSourceConfig(userObservationSource.SourceConfig);

            // The Id is read before Clear so the same observation can be reselected among the
            // rebuilt rows, or nothing is selected if it is gone. When nothing was selected, the
            // first row is chosen.
            var selectedId = SelectedObservation?.Id;

            Observations.Clear();
            Observations.AddRange(SourceConfig.UserObservations.Select(CreateUserObservationConfigViewModel));

            if (selectedId.HasValue)
                SelectedObservation = Observations.FirstOrDefault(i => i.Id == selectedId);
            else
                SelectedObservation = Observations.FirstOrDefault();
        }

        public override bool HasChanges()
        {
            return !SourceConfig.Equals(userObservationSource.SourceConfig);
        }

        public override void SaveChanges()
        {
            userObservationSource.UpdateConfig(SourceConfig);
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }

        private static UserObservationConfigViewModel CreateUserObservationConfigViewModel(UserObservationConfig config)
        {
            return new UserObservationConfigViewModel(config);
        }
    }
}
