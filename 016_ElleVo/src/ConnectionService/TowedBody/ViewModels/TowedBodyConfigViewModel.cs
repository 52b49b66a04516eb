/*
 * Base screen for editing a towed body's configuration. It works on a separate Config built from
 * the model's and compares the two to decide whether there are changes. Saving hands it back
 * through UpdateConfig, and reverting rebuilds it. While the screen is initialized and not closed,
 * it follows model config changes on the dispatcher of the thread that created it.
 */
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.ConnectionService.TowedBody.Models;
using ElleVo.Framework;
using System;
using System.Windows.Threading;

namespace ElleVo.ConnectionService.TowedBody.ViewModels
{
    internal abstract class TowedBodyConfigViewModel : SaveableScreen
    {
        protected TowedBodyConfigViewModel(Models.TowedBody towedBody, DialogButtons dialogButtons) : base(dialogButtons)
        {
            TowedBody = towedBody ?? throw new ArgumentNullException(nameof(towedBody));

            DisplayName = "Towed Body Configuration";
            // Dispatcher.CurrentDispatcher belongs to the constructing thread, so model events are
            // marshalled back to the thread that built the screen.
            dispatcher = Dispatcher.CurrentDispatcher;

            Items = new BindableCollection<Screen>();
        }

        private readonly Dispatcher dispatcher;

        public Models.TowedBody TowedBody { get; }

        public Models.Config Config { get; private set; }

        public string Name
        {
            get => Config.Name;

            set
            {
                if (Config.Name == value)
                {
                    return;
                }

                Config.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }


        public BindableCollection<Screen> Items { get; }

        private void OnConfigChanged(object sender, EventArgs e)
        {
            dispatcher.InvokeWithoutBlocking(UpdateFromModel);
        }

        protected override void OnInitialize()
        {
            // Subscribing before loading the config means a change that arrives during setup still
            // triggers a reload.
            TowedBody.ConfigChanged += OnConfigChanged;
            base.OnInitialize();
            UpdateFromModel();
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // Only a closing deactivation unsubscribes. A screen that is merely deactivated
                // keeps reloading on model changes.
                TowedBody.ConfigChanged -= OnConfigChanged;
            }

            base.OnDeactivate(close);
        }

        public virtual void UpdateFromModel()
        {
            // A model change rebuilds Config, so unsaved edits are replaced. Name is announced
            // again because the object behind it changed.
            Items.Clear();

            Config = new Config(TowedBody.Config);
            NotifyOfPropertyChange(nameof(Name));
        }

        public override bool HasChanges()
        {
            return !Config.Equals(TowedBody.Config);
        }

        public override void SaveChanges()
        {
            TowedBody.UpdateConfig(this.Config, false);
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
