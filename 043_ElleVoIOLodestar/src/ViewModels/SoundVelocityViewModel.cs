/*
 * Edits the sound velocity sensor settings of a Lodestar system on a copy of its configuration.
 * Type and port are bound to that copy, port choices come from the physical IO ports, and saving
 * passes the copy and the port manager to the SVS model. Revert reloads the copy from the model.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Config;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal sealed class SoundVelocityViewModel : SaveableScreenAsync
    {
        private readonly LodestarSystem lodestarSystem;
        private SvsConfig config;

        public SoundVelocityViewModel(LodestarSystem lodestarSystem, DialogButtons dialogButtons = DialogButtons.None)
            : base(DialogButtons.Apply | DialogButtons.Revert)
        {
            DisplayName = "SVS";
            this.lodestarSystem = lodestarSystem;
        }

        public Svs Svs => lodestarSystem.Config.Svs;

        public SvsConfig Config
        {
            get => config;
            private set
            {
                if (config == value)
                {
                    return;
                }

                config = value;
                NotifyOfPropertyChange(nameof(Config));
            }
        }
        /// <summary>
        /// Each option pairs a physical IO port with its name, read from the port manager on every
        /// access.
        /// </summary>
        public IEnumerable<Tuple<Port, string>> SvsPortOptions => lodestarSystem.Config.PortManager.PhysicalIoPorts.Select(item => Tuple.Create(item, item.Name));

        public Port SvsPort
        {
            get => Config.SvsPort;
            set
            {
                if (Config.SvsPort == value)
                {
                    return;
                }

                Config.SvsPort = value;
                NotifyOfPropertyChange(nameof(SvsPort));
            }
        }

        public IEnumerable<Tuple<SvsType, string>> SvsTypeOptions
        {
            get
            {
                yield return Tuple.Create(SvsType.None, nameof(SvsType.None));
                yield return Tuple.Create(SvsType.Manual, nameof(SvsType.Manual));
                yield return Tuple.Create(SvsType.Valeport, nameof(SvsType.Valeport));
                yield return Tuple.Create(SvsType.PSONSS, nameof(SvsType.PSONSS));
                yield return Tuple.Create(SvsType.Auto, nameof(SvsType.Auto));
            }
        }
        /// <summary>
        /// Shows "None" when the config has no port value, otherwise the value's text.
        /// </summary>
        public string DisplayPort => !Config.Port.HasValue ? "None" : Config.Port.ToString();

        public SvsType SvsType
        {
            get => Config.SvsType;
            set
            {
                if (Config.SvsType == value)
                {
                    return;
                }
                Config.SvsType = value;
                // Types at or below Manual in the enum, and Auto, reset the port to the port
                // manager's NonePort through the SvsPort setter, which raises that property's
                // notification; Valeport and PSONSS keep the chosen port. This setter raises no
                // notification of its own.
                if (value <= SvsType.Manual || value == SvsType.Auto)
                {
                    SvsPort = lodestarSystem.Config.PortManager.NonePort;
                }
            }
        }

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            // The copy is made here, not in the constructor, so Config stays null until
            // OnInitialize.
            Config = new SvsConfig(Svs.Config);
        }

        /// <summary>
        /// A null Config makes the expression null rather than false, so nothing counts as changed
        /// before initialization.
        /// </summary>
        public override bool HasChanges() => Config?.Equals(Svs.Config) == false;

        public override async Task SaveChangesAsync()
        {
            try
            {
                // Timeouts and other failures are logged with Trace and shown in a message box;
                // the copy is not reloaded after a save.
                await Svs.ApplyConfigAsync(Config, lodestarSystem.Config.PortManager);
            }
            catch (TimeoutException e)
            {
                Trace.WriteLine(e);
                MessageBox.Show("Timeout saving changes to device. Please check the connection", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                MessageBox.Show($"Error saving changes: {e.Message}", "Error", MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
