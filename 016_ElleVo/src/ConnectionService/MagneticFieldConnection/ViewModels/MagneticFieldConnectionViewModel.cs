/*
 * Base for editing a magnetic field connection's config on a working copy. UpdateFromModel copies
 * the connection's config, edits go to the copy, HasChanges compares copy and connection,
 * SaveChanges pushes the copy back and RevertChanges copies again. While the screen is open it
 * listens for config changes on the connection and recopies on the dispatcher captured at
 * construction, so a change from outside replaces unsaved edits.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.ConnectionService.MagneticFieldConnection.Models;
using ElleVo.Framework;
using ElleVo.Maps.ViewModels;
using System;
using System.Windows;

namespace ElleVo.ConnectionService.MagneticFieldConnection.ViewModels
{
    /// <summary>
    /// ViewModel for the <see cref="Models.MagneticFieldConnection"/>.
    /// </summary>
    internal abstract class MagneticFieldConnectionViewModel : SaveableScreen
    {
        private readonly System.Windows.Threading.Dispatcher dispatcher;

        protected MagneticFieldConnectionViewModel(Models.MagneticFieldConnection magneticFieldConnection, DialogButtons dialogButtons) : base(dialogButtons)
        {
            if (magneticFieldConnection == null)
                throw new ArgumentNullException(nameof(magneticFieldConnection));

            MagneticFieldConnection = magneticFieldConnection;
            DisplayName = "Magnetic Field Connection Configuration";
            // Captured here so change handlers can run UpdateFromModel on the thread that built
            // this view model.
            dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Magnetic Field <see cref="Models.MagneticFieldConnection"/>.
        /// </summary>
        public Models.MagneticFieldConnection MagneticFieldConnection { get; }

        /// <summary>
        /// Magnetic Field <see cref="MagneticFieldCalculationConfig"/>.
        /// </summary>
        public MagneticFieldCalculationConfig Config { get; private set; }
           
        /// <summary>
        /// Name of the Magnetic Field calculation.
        /// </summary>
        public string Name
        {
            get { return Config.Name; }
            set
            {
                if (Config.Name == value)
                    return;

                Config.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        private void OnConfigChanged(object sender, EventArgs e)
        {
            dispatcher.InvokeWithoutBlocking(UpdateFromModel);
        }

        protected override void OnInitialize()
        {
            MagneticFieldConnection.ConfigChanged += OnConfigChanged;

            base.OnInitialize();

            UpdateFromModel();
        }

        protected override void OnDeactivate(bool close)
        {
            // Unsubscribes only on close; a screen deactivated without closing keeps refreshing
            // from the model.
            if (close)
                MagneticFieldConnection.ConfigChanged -= OnConfigChanged;

            base.OnDeactivate(close);
        }

        public virtual void UpdateFromModel()
        {
            // A fresh copy each time, so edits leave the connection's config untouched until
            // SaveChanges. Only Name is notified here; subclasses notify what they add.
            Config = new MagneticFieldCalculationConfig(MagneticFieldConnection.Config);
            NotifyOfPropertyChange(nameof(Name));
        }

        public override bool HasChanges()
        {
            // Uses the config's Equals against the live config, so any field difference counts as
            // an unsaved change.
            return !(Config.Equals(MagneticFieldConnection.Config));
        }

        public override void SaveChanges()
        {
            MagneticFieldConnection.UpdateConfig(Config);
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
