/*
 * Hosts the INS configuration dialog as a conductor over eight tab screens, added in a fixed
 * order, with one active at a time. Its ISaveable members forward to the active tab only, so OK,
 * Apply and Cancel act on that tab's edits, and saving also calls NotifyConfigurationChanged on
 * the INS. It also exposes control-port and data-port status for the view.
 */
namespace ElleVo.IO.IxBlueIns.ViewModels
{
    using System;

    using Caliburn.Micro;

    using ElleVo.Framework;
    using ElleVo.Framework.ViewModels;

    using DialogButtonsViewModel = ElleVo.Framework.ViewModels.DialogButtonsViewModel;

    internal class ConfigureIxBlueInsViewModel : Conductor<Screen>.Collection.OneActive, ISaveable
    {
        private readonly IxBlueIns ixBlueIns;

        public ConfigureIxBlueInsViewModel(IxBlueIns ixBlueIns)
        {
            // Throws ArgumentNullException before any tab is built, because every tab receives the
            // INS object.
            if (ixBlueIns == null)
            {
                throw new ArgumentNullException();
            }

            this.DisplayName = "IxBlue INS Configuration";

            this.ixBlueIns = ixBlueIns;
            this.Items.Add(new GeneralSettingsViewModel(ixBlueIns));
            this.Items.Add(new ControlIxBlueInsViewModel(ixBlueIns));
            this.Items.Add(new WarningLevelsConfigurationViewModel(ixBlueIns));
            this.Items.Add(new ConfigureIxBlueInsStartViewModel(ixBlueIns));
            this.Items.Add(new ConfigureLeverArmsViewModel(ixBlueIns));
            this.Items.Add(new ConfigureMountingAngleViewModel(ixBlueIns));
            this.Items.Add(new PortConfigurationViewModel(ixBlueIns));
            this.Items.Add(new ConfigureIxSeaAuvOutputViewModel(this.ixBlueIns.IxSeaAuvOutput, ixBlueIns));
            // Set last, after the tabs exist. Its setter builds the DialogButtonsViewModel from
            // these buttons and this conductor.
            this.DialogButtons = DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply;
        }

        /// <summary>
        /// Three states: true when IsControlPortOk holds, null when the port is open but not OK,
        /// and false otherwise.
        /// </summary>
        public bool? ControlPortOk
        {
            get
            {
                if (this.ixBlueIns.IsControlPortOk())
                {
                    return true;
                }

                if (this.ixBlueIns.IsControlPortOpen())
                {
                    return null;
                }

                return false;
            }
        }

        public bool? DataInPortOk => this.ixBlueIns.IsIxSeaAuvPortOk();

        #region ISaveable Members

        /// <summary>
        /// When there is no active tab, or it is not an ISaveable, IsValid and HasChanges both
        /// return false.
        /// </summary>
        public bool IsValid()
        {
            var saveable = this.ActiveItem as ISaveable;
            return (saveable != null) && saveable.IsValid();
        }

        public bool HasChanges()
        {
            var saveable = this.ActiveItem as ISaveable;
            return (saveable != null) && saveable.HasChanges();
        }

        /// <summary>
        /// NotifyConfigurationChanged runs even when the active tab is not saveable.
        /// </summary>
        public void SaveChanges()
        {
            var saveable = this.ActiveItem as ISaveable;
            saveable?.SaveChanges();
            this.ixBlueIns.NotifyConfigurationChanged();
        }

        public void RevertChanges()
        {
            var saveable = this.ActiveItem as ISaveable;
            saveable?.RevertChanges();
        }

        private DialogButtons dialogButtons;

        /// <summary>
        /// Each assignment builds a new DialogButtonsViewModel, so the view's button bar is
        /// replaced whenever the buttons are set.
        /// </summary>
        public DialogButtons DialogButtons
        {
            get => this.dialogButtons;
            set
            {
                this.dialogButtons = value;
                this.DialogButtonsViewModel = new DialogButtonsViewModel(this.dialogButtons, this);
            }
        }

        private DialogButtonsViewModel dialogButtonsViewModel;

        /// <summary>
        /// The private setter raises a change notification only when the new instance differs from
        /// the current one.
        /// </summary>
        public DialogButtonsViewModel DialogButtonsViewModel
        {
            get => this.dialogButtonsViewModel;
            private set
            {
                if (this.dialogButtonsViewModel != value)
                {
                    this.dialogButtonsViewModel = value;
                    this.NotifyOfPropertyChange(nameof(this.DialogButtonsViewModel));
                }
            }
        }
        #endregion
    }
}
