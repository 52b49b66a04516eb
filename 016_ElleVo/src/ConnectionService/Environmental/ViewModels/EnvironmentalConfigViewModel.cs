/*
 * Base dialog for editing a true-wind connection's configuration on a private copy.
 * UpdateFromModel replaces the copy from the connection, SaveChanges sends it back, and HasChanges
 * compares the two. The dialog reloads whenever the connection raises ConfigChanged, which
 * discards edits not yet saved.
 */
using System;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.ConnectionService.Environmental.Models;
using ElleVo.Framework;

namespace ElleVo.ConnectionService.Environmental.ViewModels
{
    abstract class EnvironmentalConfigViewModel : SaveableScreen
    {
        readonly Dispatcher dispatcher;

        protected EnvironmentalConfigViewModel(Models.Environmental environmental, DialogButtons dialogButtons) : base(dialogButtons)
        {
            Environmental = environmental ?? throw new ArgumentNullException(nameof(environmental));
            DisplayName = "True Wind Configuration";
            // The dispatcher current at construction is used for reloads raised on other threads,
            // so the view model has to be built on the thread that owns the view.
            dispatcher = Dispatcher.CurrentDispatcher;
            Items = new BindableCollection<Screen>();
        }

        public Models.Environmental Environmental { get; }

        public Config Config { get; private set; }

        public string Name
        {
            // Config is null until OnInitialize calls UpdateFromModel, so Name is readable only
            // after initialization.
            get => Config.Name;
            set
            {
                if (Config.Name == value) return;
                Config.Name = value;
                NotifyOfPropertyChange();
            }
        }

        public BindableCollection<Screen> Items { get; }

        void OnConfigChanged(object sender, EventArgs e)
        {
            dispatcher.InvokeWithoutBlocking(UpdateFromModel);
        }

        protected override void OnInitialize()
        {
            Environmental.ConfigChanged += OnConfigChanged;

            base.OnInitialize();

            UpdateFromModel();
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // The handler is removed only when the dialog closes, so a deactivated but still
                // open dialog keeps tracking the model.
                Environmental.ConfigChanged -= OnConfigChanged;
            }

            base.OnDeactivate(close);
        }

        public virtual void UpdateFromModel()
        {
            Items.Clear();

            Config = new Config(Environmental.Config);
            NotifyOfPropertyChange(nameof(Config));
            NotifyOfPropertyChange(nameof(Name));
        }

        public override bool HasChanges()
        {
            return !Config.Equals(Environmental.Config);
        }

        public override void SaveChanges()
        {
            Environmental.UpdateConfig(Config, false);
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
