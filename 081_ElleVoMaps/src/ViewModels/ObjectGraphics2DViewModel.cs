/*
 * Wraps an ObjectGraphics2D model in a saveable screen that edits a separate
 * ObjectGraphics2DConfig built from the model's config. UpdateFromModel creates that config and a
 * fresh ObjectGraphics2DConfigViewModel over it. HasChanges compares the edited config with the
 * model's, SaveChanges hands it to the model and rebuilds, and RevertChanges only rebuilds,
 * dropping any edits.
 */
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.NavViewCore.Visualizations;
using ElleVo.NavViewCore.Visualizations.ViewModels;

namespace ElleVo.Maps.ViewModels
{
    public class ObjectGraphics2DViewModel : SaveableScreen
    {
        public ObjectGraphics2DViewModel(ObjectGraphics2D model, 
                                         bool showDefault, bool showOutlineFromDimensions = true, 
                                         DialogButtons buttons = default(DialogButtons)) : base(buttons)
        {
            DisplayName = "2D Graphics";
            this.model = model;
            this.showDefault = showDefault;
            this.showOutlineFromDimensions = showOutlineFromDimensions;

            // Builds the edited config and its child view model before the screen is shown.
            UpdateFromModel();
        }

        private ObjectGraphics2DConfig Config { get; set; }

        public ObjectGraphics2DConfigViewModel ConfigViewModel
        {
            get => configViewModel;
            set
            {
                if (configViewModel == value) return;
                configViewModel = value;
                NotifyOfPropertyChange(nameof(ConfigViewModel));
            }
        }

        private void UpdateFromModel()
        {
            Config = new ObjectGraphics2DConfig(model.Config);
            ConfigViewModel = new ObjectGraphics2DConfigViewModel(Config, model.FileSyncService, showDefault, showOutlineFromDimensions);
        }

        public override bool HasChanges()
        {
            // Uses the config type's Equals to compare the edited config with the model's current
            // one.
            return !Config.Equals(model.Config);
        }

        public override void SaveChanges()
        {
            model.UpdateConfig(Config);
            // Rebuilding after the update starts the next edit from the model's config, so later
            // HasChanges calls compare against what was just saved.
            UpdateFromModel();
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }

        private readonly ObjectGraphics2D model;
        private readonly bool showDefault;
        private readonly bool showOutlineFromDimensions;
        private ObjectGraphics2DConfigViewModel configViewModel;
    }
}
