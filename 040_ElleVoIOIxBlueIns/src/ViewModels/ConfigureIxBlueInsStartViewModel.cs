/*
 * Shows and edits the INS start configuration: start mode, starting position and starting depth,
 * as held in the INS state. Values are pulled from the device with GetStartParametersAsync when
 * the screen activates, when the INS raises ConfigurationChanged, and on the Get State command.
 * Each refresh copies the state into the view properties through UpdateFromModel. Saving sends the
 * edited values with SetStartParameterAsync and then saves the state. Both directions set IsBusy
 * while running and show a message box on failure. The screen counts as valid only once the state
 * holds both the start-config and initial-position sentences.
 */
namespace ElleVo.IO.IxBlueIns.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows;
    using System.Windows.Input;

    using Caliburn.Micro;

    using ElleVo.Common;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Commands;
    using ElleVo.Common.Units;
    using ElleVo.Framework;
    using ElleVo.IO.IxBlueIns.LocalizedResources;
    using ElleVo.IO.IxBlueIns.DataSentences;
    using ElleVo.IO.IxBlueIns.Models;

    using MessageBox = ElleVo.Framework.MessageBox;

    internal class ConfigureIxBlueInsStartViewModel : SaveableScreen
    {
        private readonly IxBlueIns ixBlueIns;

        /// <summary>
        /// Edited copies of the start parameters. Every UpdateFromModel with a non-null state
        /// overwrites them.
        /// </summary>
        private StartConfig startMode;

        private Geographic2D startingPosition;

        private Length startDepth;

        private bool isBusy;

        /// <summary>
        /// Buttons default to none, and ConfigureIxBlueInsViewModel creates this screen that way as
        /// one of its tabs, relying on its own dialog buttons.
        /// </summary>
        public ConfigureIxBlueInsStartViewModel(IxBlueIns ixBlueIns, DialogButtons buttons = DialogButtons.None)
            : base(buttons)
        {
            this.DisplayName = "Start Settings";
            this.ixBlueIns = ixBlueIns;
        }

        /// <summary>
        /// Editing is gated on the current user being a supervisor. The value is read on each
        /// access and no change notification is raised for it here.
        /// </summary>
        public bool IsEnabled => ElleVo.Common.Security.IsSupervisor;

        /// <summary>
        /// These setters notify on every assignment, even when the value is unchanged.
        /// </summary>
        public StartConfig StartMode
        {
            get => this.startMode;
            set
            {
                this.startMode = value;
                this.NotifyOfPropertyChange(nameof(this.StartMode));
            }
        }

        /// <summary>
        /// Each tuple holds a start mode, its display label and its tool tip, yielded as five
        /// options in a fixed order.
        /// </summary>
        public IEnumerable<Tuple<StartConfig, string, string>> StartConfigOptions
        {
            get
            {
                yield return Tuple.Create(StartConfig.ImmediateRun, Strings.ImmediateRun, Strings.ImmediateRunToolTip);
                yield return Tuple.Create(StartConfig.WaitForPosition, Strings.WaitForPosition, Strings.WaitForPositionToolTip);
                yield return Tuple.Create(StartConfig.RestorePosition, Strings.RestorePosition, Strings.RestorePositionToolTip);
                yield return Tuple.Create(StartConfig.RestoreAttitude, Strings.RestoreAttitude, Strings.RestoreAttitudeToolTip);
                yield return Tuple.Create(StartConfig.EmulationMode, Strings.EmulationMode, Strings.EmulationModeToolTip);
            }
        }

        public Geographic2D StartingPosition
        {
            get => this.startingPosition;
            set
            {
                this.startingPosition = value;
                this.NotifyOfPropertyChange(nameof(this.StartingPosition));
            }
        }

        public Length StartDepth
        {
            get => this.startDepth;
            set
            {
                this.startDepth = value;
                this.NotifyOfPropertyChange(nameof(this.StartDepth));
            }
        }

        /// <summary>
        /// True only when the state exists and holds both sentences. IsValid returns this value, so
        /// the screen stays invalid until both have been received.
        /// </summary>
        public bool HasState => this.ixBlueIns.State != null && (this.ixBlueIns.State.StartConfigSentence != null) && (this.ixBlueIns.State.InitialPositionSentence != null);

        /// <summary>
        /// With no state, the text stops after one line saying so; otherwise it names each missing
        /// sentence on its own line.
        /// </summary>
        public string HasStateToolTip
        {
            get
            {
                if (this.HasState)
                {
                    return "Start and initial position states are valid";
                }

                var sb = new StringBuilder();
                sb.AppendLine("The following states are missing:");

                if (this.ixBlueIns.State == null)
                {
                    sb.AppendLine("Ins state is null");
                    return sb.ToString();
                }

                if (this.ixBlueIns.State.StartConfigSentence == null)
                {
                    sb.AppendLine("Start Config");
                }

                if (this.ixBlueIns.State.InitialPositionSentence == null)
                {
                    sb.AppendLine("Initial Position");
                }

                return sb.ToString();
            }
        }

        public bool IsBusy
        {
            get => this.isBusy;

            set
            {
                this.isBusy = value;
                this.NotifyOfPropertyChange(nameof(this.IsBusy));
            }
        }

        /// <summary>
        /// Subscribes, then reads the unit's start parameters, so the view opens with current
        /// values when the control port is working.
        /// </summary>
        protected override async void OnActivate()
        {
            // Subscribed on activate and removed on deactivate so a hidden tab does not keep
            // querying the unit; subscribing before the await keeps a deactivation during the
            // query from leaving the handler attached.
            this.ixBlueIns.ConfigurationChanged += this.OnConfigChanged;
            if (this.ixBlueIns.IsControlPortOk())
            {
                // get the start config and initial position sentences
                await this.GetStateAsync();

                this.UpdateFromModel(this.ixBlueIns.State);
            }

            // Because the method is async void, base activation runs only after the query and
            // refresh have finished, or at once when the control port is not OK.
            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            this.ixBlueIns.ConfigurationChanged -= this.OnConfigChanged;
            base.OnDeactivate(close);
        }

        /// <summary>
        /// Re-queries the device whenever the INS raises ConfigurationChanged while this screen is
        /// subscribed, but only when IsControlPortOk holds.
        /// </summary>
        private async void OnConfigChanged(object sender, EventArgs e)
        {
            if (this.ixBlueIns.IsControlPortOk())
            {
                await this.GetStateAsync();

                this.UpdateFromModel(this.ixBlueIns.State);
            }
        }

        /// <summary>
        /// A null state leaves the view values untouched. HasState and its tool tip are re-notified
        /// here because they depend on the state, not on the edited fields.
        /// </summary>
        private void UpdateFromModel(InsState value)
        {
            if (value == null)
            {
                return;
            }

            this.StartMode = value.StartMode();
            this.StartingPosition = value.StartingPosition();
            this.StartDepth = value.StartingDepth();

            this.NotifyOfPropertyChange(() => this.HasState);
            this.NotifyOfPropertyChange(() => this.HasStateToolTip);
        }

        /// <summary>
        /// A change means any of the three edited values differs from what the state reports. With
        /// no state, nothing counts as a change.
        /// </summary>
        private bool IsChangedFromModel(InsState value)
        {
            if (value == null)
            {
                return false;
            }

            if (this.StartMode != value.StartMode())
            {
                return true;
            }

            if (this.StartingPosition != value.StartingPosition())
            {
                return true;
            }

            if (this.StartDepth != value.StartingDepth())
            {
                return true;
            }

            return false;
        }

        #region Get State

        private IAsyncCommand getStateCommand;

        /// <summary>
        /// Created once on first access, with CanGetState as its can-execute check.
        /// </summary>
        public IAsyncCommand GetStateCommand => this.getStateCommand ?? (this.getStateCommand = new AsyncDelegateCommand(this.GetStateAsync, this.CanGetState));

        /// <summary>
        /// Query errors are shown and swallowed, so callers carry on normally. The finally block
        /// clears IsBusy, refreshes from whatever state is held, and asks WPF on the UI thread to
        /// re-evaluate command can-execute states.
        /// </summary>
        private async System.Threading.Tasks.Task GetStateAsync()
        {
            try
            {
                this.IsBusy = true;
                await this.ixBlueIns.GetStartParametersAsync();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
            finally
            {
                this.IsBusy = false;
                this.UpdateFromModel(this.ixBlueIns.State);
                Application.Current.Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);
            }
        }

        /// <summary>
        /// If sending the parameters throws, the state is not saved. In every case the view is
        /// reloaded from the state afterwards.
        /// </summary>
        private async System.Threading.Tasks.Task SetStateAsync()
        {
            try
            {
                this.IsBusy = true;

                // set the config
                await this.ixBlueIns.SetStartParameterAsync(this.StartMode, this.StartingPosition, this.StartDepth);

                // save
                await this.ixBlueIns.State.SaveChangesAsync();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
            finally
            {
                this.IsBusy = false;
                this.UpdateFromModel(this.ixBlueIns.State);
                Application.Current.Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);
            }
        }

        /// <summary>
        /// Requires a state object and an open control port; it does not require IsControlPortOk.
        /// </summary>
        private bool CanGetState() => (this.ixBlueIns.State != null) && this.ixBlueIns.IsControlPortOpen();

        /// <summary>
        /// The text depends only on whether the control port is open.
        /// </summary>
        public string GetStateToolTip
        {
            get
            {
                if (!this.ixBlueIns.IsControlPortOpen())
                {
                    return "Cannot query state - control port is not open";
                }

                return "Get start states";
            }
        }

        #endregion

        public override bool IsValid() => this.HasState;

        #region ISaveable Members

        public override bool HasChanges() => this.IsChangedFromModel(this.ixBlueIns.State);

        // save from view to model
        public override async void SaveChanges()
        {
            // As an async void, SaveChanges returns to its caller at its first await, before the
            // parameters have been sent. With the port closed nothing is sent, and the edited
            // values are replaced by those in the state.
            if (this.ixBlueIns.IsControlPortOpen())
            {
                await this.SetStateAsync();
            }

            this.UpdateFromModel(this.ixBlueIns.State);
        }

        // update from model to view 
        public override async void RevertChanges()
        {
            // Re-queries the device when the port is open; otherwise it only reloads from the
            // cached state.
            if (this.ixBlueIns.IsControlPortOpen())
            {
                await this.GetStateAsync();
            }

            this.UpdateFromModel(this.ixBlueIns.State);
        }

        #endregion
    }
}
