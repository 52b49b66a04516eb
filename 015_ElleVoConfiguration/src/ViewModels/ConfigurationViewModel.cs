/*
 * Edits the project configuration, the user preferences and the station's active flag as one
 * OK/Cancel dialog. The project and preferences sections are handled by child view models built
 * over the shared CurrentConfiguration. The active flag is held here and compared against the
 * static Config.IsActive. HasChanges, SaveChanges and RevertChanges each check or act on the same
 * three parts. In SaveChanges a child's Save runs before the matching CurrentConfiguration save
 * call.
 */
using ElleVo.Common;
using System.ComponentModel.Composition;
using ElleVo.Framework;
using ElleVo.Configuration.LocalizedResources;
using ElleVo.Framework.ViewModels;
using ElleVo.Framework.Services;

namespace ElleVo.Configuration.ViewModels
{
    public class ConfigurationViewModel : SaveableScreen
    {

        #region Fields

        private CurrentConfiguration configuration;

        private ProjectConfigurationViewModel projectConfigurationViewModel;

        private PreferencesViewModel preferencesViewModel;

        private bool isActiveStation;

        #endregion

        #region Constructor

        /// <summary>
        /// The Configuration setter runs before projectConfigurationViewModel is created, so the
        /// setter must not touch that field; it only builds PreferencesViewModel and reads the
        /// active flag.
        /// </summary>
        [ImportingConstructor]
        public ConfigurationViewModel(CurrentConfiguration configuration)
            : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            this.DisplayName = Strings.ProjectConfigurationTitle;
            this.Configuration = configuration;
            this.projectConfigurationViewModel = new ProjectConfigurationViewModel(configuration);
        }

        #endregion

        #region Properties

        public CurrentConfiguration Configuration
        {
            get
            {
                return this.configuration;
            }
            // Assigning a configuration rebuilds only PreferencesViewModel and resets the edited
            // active flag from Config.IsActive; the project section keeps whatever view model it
            // already has.
            set
            {
                this.configuration = value;
                this.PreferencesViewModel = new PreferencesViewModel(this.configuration);
                this.IsActiveStation = Config.IsActive;
            }
        }

        public ProjectConfigurationViewModel ProjectConfigurationViewModel
        {
            get
            {
                return this.projectConfigurationViewModel;
            }
            set
            {
                this.projectConfigurationViewModel = value;
            }
        }

        public PreferencesViewModel PreferencesViewModel
        {
            get
            {
                return this.preferencesViewModel;
            }
            set
            {
                if (value != this.preferencesViewModel)
                {
                    this.preferencesViewModel = value;
                    this.NotifyOfPropertyChange("PreferencesViewModel");
                }
            }
        }

        public DialogButtonsViewModel Buttons
        {
            get;
            private set;
        }

        public bool IsActiveStation
        {
            get
            {
                return this.isActiveStation;
            }
            set
            {
                this.isActiveStation = value;
                this.NotifyOfPropertyChange("IsActiveStation");
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// True as soon as any one part differs: either child reports CanSave, or the edited flag
        /// no longer matches Config.IsActive.
        /// </summary>
        public override bool HasChanges()
        {
            return (this.projectConfigurationViewModel.CanSave ||
                    this.preferencesViewModel.CanSave ||
                    this.isActiveStation != Config.IsActive);
        }

        /// <summary>
        /// Each part is saved only if it changed, and independently of the others. A child's Save
        /// comes before the matching CurrentConfiguration save so that the persisted data includes
        /// the edits. A preferences change also saves the operational parameters.
        /// </summary>
        public override void SaveChanges()
        {
            if (this.projectConfigurationViewModel.CanSave)
            {
                this.projectConfigurationViewModel.Save();
                this.Configuration.SaveProjectConfiguration();
            }

            if (this.preferencesViewModel.CanSave)
            {
                this.preferencesViewModel.Save();
                this.Configuration.SavePreferences();
                this.Configuration.SaveOperationalParameters();
            }

            if (this.isActiveStation != Config.IsActive)
            {
                // The view model passes itself as the first argument along with the new flag
                // value.
                Config.SetIsActive(this, this.IsActiveStation);
            }
        }

        public override void RevertChanges()
        {
            this.projectConfigurationViewModel.Revert();
            this.preferencesViewModel.Revert();
            // The check keeps the flag from being written, and a change notification from being
            // raised, when the value already matches Config.IsActive.
            if (this.isActiveStation != Config.IsActive)
            {
                this.IsActiveStation = Config.IsActive;
            }
        }

        #endregion
    }
}
