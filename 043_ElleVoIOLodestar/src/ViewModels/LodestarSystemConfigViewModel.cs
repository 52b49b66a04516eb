/*
 * Edits a LodestarSystem's system configuration in a dialog page titled System. OnInitialize and
 * RevertChanges build a copy of the live SystemConfig, the bound properties read and write that
 * copy, and HasChanges compares it with the live configuration. SaveChanges sends the copy through
 * UpdateSystemConfig and reports a timeout or any other error in a message box, and ReAlignCommand
 * asks for confirmation before requesting an INS re-alignment.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    class LodestarSystemConfigViewModel : SaveableScreen
    {
        private readonly LodestarSystem lodestarSystem;
        /// <summary>
        /// Null until OnInitialize; the bound properties dereference it, so they require
        /// initialization first.
        /// </summary>
        private LodestarSystemConfig config;
        private AsyncDelegateCommand reAlignCommand;

        public LodestarSystemConfigViewModel(LodestarSystem lodestarSystem, DialogButtons dialogButtons = DialogButtons.None) : base(dialogButtons)
        {
            this.lodestarSystem = lodestarSystem;
            // Only geographic 2D CRSs are offered, and the list is taken once at construction.
            AvailableHorizontalCrs = new BindableCollection<IHorizontalCrs>(Geodesy.Instance.AllAvailableHorizontalCrs.Where(s => s.IsGeographic2D));
            DisplayName = "System";
        }

        public LodestarSystemConfig Config
        {
            get => config;
            private set
            {
                // Skips the notification when the same instance is assigned again.
                if (config == value) return;

                config = value;
                NotifyOfPropertyChange(nameof(Config));
            }
        }

        public bool EnableCommands
        {
            // Getter and setter reach the same object, one through Config and one through the
            // field.
            get => Config.CommandsEnabled;
            set
            {
                if (config.CommandsEnabled == value) return;
                config.CommandsEnabled = value;
                NotifyOfPropertyChange(nameof(EnableCommands));
            }
        }

        public bool UseMessageTime
        {
            get => config.UseMessageTime;
            set
            {
                config.UseMessageTime = value;
                NotifyOfPropertyChange(nameof(UseMessageTime));
            }
        }

        public BindableCollection<IHorizontalCrs> AvailableHorizontalCrs { get; }

        public Length PositionWarningLevel
        {
            get => config.PositionWarningLevel;
            set
            {
                config.PositionWarningLevel = value;
                NotifyOfPropertyChange(nameof(PositionWarningLevel));
            }
        }

        public Length DepthWarningLevel
        {
            get => config.DepthWarningLevel;
            set
            {
                config.DepthWarningLevel = value;
                NotifyOfPropertyChange(nameof(DepthWarningLevel));
            }
        }

        public Angle AttitudeWarningLevel
        {
            get => config.AttitudeWarningLevel;
            set
            {
                config.AttitudeWarningLevel = value;
                NotifyOfPropertyChange(nameof(AttitudeWarningLevel));
            }
        }

        public Angle HeadingWarningLevel
        {
            get => config.HeadingWarningLevel;
            set
            {
                config.HeadingWarningLevel = value;
                NotifyOfPropertyChange(nameof(HeadingWarningLevel));
            }
        }

        public Speed VelocityWarningLevel
        {
            get => config.VelocityWarningLevel;
            set
            {
                config.VelocityWarningLevel = value;
                NotifyOfPropertyChange(nameof(VelocityWarningLevel));
            }
        }

        public IHorizontalCrs SelectedHorziontalCrs
        {
            // Matched by CrsCode; a stored code not in the list gives null, so the selector shows
            // nothing.
            get => AvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == config.Geodetic2dCRS);
            set
            {
                // A null selection keeps the stored code, yet the notification still makes the
                // view re-read the getter and show the stored CRS again.
                if (value != null)
                    config.Geodetic2dCRS = value.CrsCode;
                NotifyOfPropertyChange(nameof(SelectedHorziontalCrs));
            }
        }

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            // A copy, so edits stay local until SaveChanges.
            Config = new LodestarSystemConfig(lodestarSystem.SystemConfig);
        }

        /// <summary>
        /// Before initialization Config is null, null == false is false, and no changes are
        /// reported.
        /// </summary>
        public override bool HasChanges() => Config?.Equals(lodestarSystem.SystemConfig) == false;

        public override void SaveChanges()
        {
            try
            {
                // The timeout case is caught before the general one; in either failure the edited
                // copy stays in place.
                lodestarSystem.UpdateSystemConfig(Config);
            }
            catch (System.TimeoutException tox)
            {
                Trace.WriteLine(tox);
                MessageBox.Show("Timeout saving changes to device. Please check the connection", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception);
                MessageBox.Show("Error saving changes: " + exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public override void RevertChanges()
        {
            // Discards edits by rebuilding the copy from the live configuration.
            UpdateFromModel();
        }

        public ICommand ReAlignCommand
        {
            get
            {
                if (reAlignCommand == null)
                    reAlignCommand = new AsyncDelegateCommand(ReAlign, CanReAlign);
                return reAlignCommand;
            }
        }

        private async Task ReAlign()
        {
            // The dialog defaults to No; only an explicit Yes sends the command, and its boolean
            // result picks the message shown.
            if(MessageBox.Show("This will re-align the INS. Are you sure you want to proceed?", "Align", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxButton.No) == MessageBoxResult.Yes)
            {
                if(await lodestarSystem.ReAlign())
                    MessageBox.Show("Realign started", "Realigning");
                else
                    MessageBox.Show("Error with realign command", "Error");
            }
        }

        /// <summary>
        /// Always true, so the command stays enabled.
        /// </summary>
        public bool CanReAlign()=>true;
    }
}
