/*
 * Lets the user choose the velocity aiding option (off, DVL or ZUPT) for a Lodestar aiding config.
 * The choice is held locally and written into the shared config only by SaveChangesAsync.
 * HasChanges compares the choice with the config's current value, and RevertChanges copies that
 * value back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal class VelocityAidingConfigViewModel : AsyncSaveableScreen
    {
        private readonly LodestarAidingConfig config;
        private VelocityAidingOption selectedVelocityAidingOption;

        public VelocityAidingConfigViewModel(LodestarAidingConfig config, LodestarSystem system) : base(DialogButtons.OK | DialogButtons.Cancel)
        {
            this.config = config;
            // Starting from the config's value keeps HasChanges false until the user picks
            // something else.
            SelectedVelocityAidingOption = config.VelocityAidingOption;
        }

        public IEnumerable<Tuple<VelocityAidingOption, string>> VelocityAidingOptions
        {
            get
            {
                yield return Tuple.Create(VelocityAidingOption.Off, "OFF");
                yield return Tuple.Create(VelocityAidingOption.DVL, "DVL");
                yield return Tuple.Create(VelocityAidingOption.ZUPT, "ZUPT");
            }
        }

        public VelocityAidingOption SelectedVelocityAidingOption
        {
            get => selectedVelocityAidingOption;
            set
            {
                // Notifies only on a real change, so assigning the same option leaves bindings
                // untouched.
                if (value == selectedVelocityAidingOption) return;
                selectedVelocityAidingOption = value;
                NotifyOfPropertyChange(nameof(SelectedVelocityAidingOption));
            }
        }

        public override bool HasChanges()
        {
            return SelectedVelocityAidingOption != config.VelocityAidingOption;
        }

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
            SelectedVelocityAidingOption = config.VelocityAidingOption;
            Refresh();
        }

        public override async Task SaveChangesAsync()
        {
            // This assignment is the only point where the selection reaches the shared config.
            config.VelocityAidingOption = selectedVelocityAidingOption;
        }
    }
}
