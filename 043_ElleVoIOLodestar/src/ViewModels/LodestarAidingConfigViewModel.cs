/*
 * Edits all aiding settings on one copy of the system's aiding config, and every child page is
 * built on that same copy, so their edits meet in one object. HasChanges asks two child pages and
 * then compares the whole copy with the live config. Save lets the position, velocity and sound
 * velocity pages store their own parts first and then hands a further copy to UpdateConfig. Any
 * failure stops the sequence and is shown in an error box.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// The aiding tab: the position switching, velocity, sound velocity and ZDA output pages edit
    /// one copy of the aiding config, which replaces the system's aiding config on save.
    /// </summary>
    internal sealed class LodestarAidingConfigViewModel : SaveableScreenAsync
    {
        private readonly LodestarSystem lodestarSystem;
        private LodestarAidingConfig config;

        public LodestarAidingConfigViewModel(LodestarSystem lodestarSystem, DialogButtons dialogButtons = DialogButtons.None) : base(dialogButtons)
        {
            DisplayName = "Aiding";
            this.lodestarSystem = lodestarSystem;
        }

        public PositionAidingSwitchingViewModel PositionAidingSwitchingViewModel { get; private set; }

        public VelocityAidingConfigViewModel VelocityAidingConfigViewModel { get; private set; }

        public SvsAidingConfigViewModel SvsAidingConfigViewModel { get; private set; }

        public ZdaOutputConfigViewModel ZdaOutputConfigViewModel { get; private set; }

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            config = new LodestarAidingConfig(lodestarSystem.LodestarAiding.Config);
            // All four child pages are rebuilt here, so a revert discards each child's edits
            // together with the copy.
            PositionAidingSwitchingViewModel = new PositionAidingSwitchingViewModel(config, lodestarSystem);
            VelocityAidingConfigViewModel = new VelocityAidingConfigViewModel(config, lodestarSystem);
            SvsAidingConfigViewModel = new SvsAidingConfigViewModel(config, lodestarSystem);
            ZdaOutputConfigViewModel = new ZdaOutputConfigViewModel(config.ZdaOutputConfig);
            // Refresh raises change notices for every property, so bindings pick up the new child
            // view models.
            Refresh();
        }

        public override bool HasChanges()
        {
            return PositionAidingSwitchingViewModel.HasChanges()
                   || SvsAidingConfigViewModel.HasChanges()
                   || !config.Equals(lodestarSystem.LodestarAiding.Config);
        }

        public override async Task SaveChangesAsync()
        {
            try
            {
                await PositionAidingSwitchingViewModel.SaveChangesAsync();
                await VelocityAidingConfigViewModel.SaveChangesAsync();
                await SvsAidingConfigViewModel.SaveChangesAsync();
                // A fresh copy is passed so the system does not hold the object this page keeps
                // editing. If any child save throws, this line is skipped and the system config
                // stays as it was.
                lodestarSystem.LodestarAiding.UpdateConfig(new LodestarAidingConfig(config));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                Framework.MessageBox.Show("Error saving changes: " + ex.Message, "Error", ElleVo.Framework.MessageBoxButton.OK, ElleVo.Framework.MessageBoxImage.Error);
            }
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
