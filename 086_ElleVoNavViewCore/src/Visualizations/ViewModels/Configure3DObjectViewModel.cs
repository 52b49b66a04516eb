/*
 * Lets a dialog edit a 3D object's configuration without touching the model until save. The
 * constructor, SaveChanges and RevertChanges all call UpdateFromModel, which builds a new
 * Visual3DObjectConfig from the model's config and wraps it in a fresh
 * Visual3DObjectConfigViewModel for the view to bind to. HasChanges compares that working config
 * with the model's config. SaveChanges hands the working config to the model through UpdateConfig
 * and then rebuilds it from the model, so later edits start from the saved state.
 */
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.NavViewCore.LocalizedResources;

namespace ElleVo.NavViewCore.Visualizations.ViewModels
{
    public class Configure3DObjectViewModel : SaveableScreen
    {
        private readonly IFileSyncService fileService;
        private readonly Visual3DObject model;
        private Visual3DObjectConfig Config { get; set; }

        private Visual3DObjectConfigViewModel configViewModel;
        public Visual3DObjectConfigViewModel ConfigViewModel
        {
            get { return configViewModel; }
            set
            {
                if (configViewModel == value) return;
                configViewModel = value;
                NotifyOfPropertyChange(nameof(ConfigViewModel));
            }
        }

        public Configure3DObjectViewModel(Visual3DObject model) : base(DialogButtons.OkCancel)
        {
            DisplayName = "3D Model";
            this.model = model;
            fileService = model.FileSyncService;

            UpdateFromModel();
        }

        private void UpdateFromModel()
        {
            // Config and ConfigViewModel are replaced together, so the view model always edits the
            // same object that HasChanges and SaveChanges read.
            Config = new Visual3DObjectConfig(model.Config);
            ConfigViewModel = new Visual3DObjectConfigViewModel(Config, model.FileSyncService);
        }


        public override bool HasChanges()
        {
            return !Config.Equals(model.Config);
        }

        public override void SaveChanges()
        {
            model.UpdateConfig(Config);
            UpdateFromModel();
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
            // Refresh raises notification for every property, so bindings pick up the replaced
            // ConfigViewModel.
            Refresh();
        }
    }
}
