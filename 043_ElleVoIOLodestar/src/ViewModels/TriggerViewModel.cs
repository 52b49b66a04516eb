/*
 * Edits one trigger's settings on a working copy in a dialog with OK and Cancel buttons. The copy
 * is taken at initialization and on revert, and changes are found by comparing it with the
 * trigger's live config. Saving applies the copy to the trigger asynchronously and shows any
 * error's message. Several bool settings are offered as labelled pairs, and the width, period and
 * start times are exposed in milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Config;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal class TriggerViewModel : SaveableScreenAsync
    {
        private TriggerConfig config;

        public TriggerViewModel(Trigger trigger) : base(DialogButtons.OK | DialogButtons.Cancel)
        {
            Trigger = trigger;
        }

        public Trigger Trigger { get; }

        public TriggerConfig Config
        {
            get => config;
            private set
            {
                if (config == value) return;
                config = value;
                NotifyOfPropertyChange(nameof(Config));
            }
        }

        /// <summary>
        /// Each option list pairs a bool value with its display label, with true listed first.
        /// </summary>
        public IEnumerable<Tuple<bool, string>> YesNoOptions
        {
            get
            {
                yield return Tuple.Create(true, "Yes");
                yield return Tuple.Create(false, "No");
            }
        }

        public IEnumerable<Tuple<bool, string>> InputOptions
        {
            get
            {
                yield return Tuple.Create(true, "Input");
                yield return Tuple.Create(false, "Output");
            }
        }

        public IEnumerable<Tuple<bool, string>> EdgeOptions
        {
            get
            {
                yield return Tuple.Create(true, "Rising");
                yield return Tuple.Create(false, "Falling");
            }
        }

        public IEnumerable<Tuple<bool, string>> DifferentialOptions
        {
            get
            {
                yield return Tuple.Create(true, "Differential");
                yield return Tuple.Create(false, "Non-differential");
            }
        }

        /// <summary>
        /// Times are converted between TimeSpan and milliseconds: setting 1.5 stores 1.5 ms, and
        /// reading a 2 s period returns 2000.
        /// </summary>
        public double WidthMilliseconds
        {
            get => Config.Width.TotalMilliseconds;
            set => Config.Width = TimeSpan.FromMilliseconds(value);
        }

        public double PeriodMilliseconds
        {
            get => Config.Period.TotalMilliseconds;
            set => Config.Period = TimeSpan.FromMilliseconds(value);
        }

        public double StartMilliseconds
        {
            get => Config.Start.TotalMilliseconds;
            set => Config.Start = TimeSpan.FromMilliseconds(value);
        }

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            // Working on a copy keeps edits out of the live trigger config until SaveChangesAsync
            // applies them.
            Config = new TriggerConfig(Trigger.Config);
        }

        public override bool HasChanges()
        {
            // While Config is still null the comparison yields null, so no changes are reported.
            return Config?.Equals(Trigger.Config) == false;
        }

        public override async Task SaveChangesAsync()
        {
            try
            {
                await Trigger.ApplyConfigAsync(Config);
            }
            catch (Exception e)
            {
                // Any failure is shown as a plain message box and not rethrown.
                MessageBox.Show(e.Message);
            }
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
