namespace ElleVo.UsblCal.ViewModels
{
    using Caliburn.Micro;
    using Framework;
    using Framework.Results;
    using Models;
    using System.ComponentModel;

    /// <summary>
    /// View model for the calibration name wizard.
    /// </summary>
    internal class UsblCalNamePageViewModel : WizardScreen
    {
        /// <summary>
        /// Name and description are copied from the config on creation and written back only by
        /// Save.
        /// </summary>
        private readonly UsblCalProcessingConfig config;
        private string name;
        private string description;

        /// <summary>
        /// Initializes a new instance of the <see cref="UsblCalNamePageViewModel"/> class.
        /// </summary>
        /// <param name="config">Post processing setup configuration.</param>
        public UsblCalNamePageViewModel(UsblCalProcessingConfig config)
        {
            this.DisplayName = "Usbl Calibration Properties";
            this.config = config;
            this.Name = config.Name;
            this.CalDescription = config.Description;
        }

        /// <inheritdoc/>
        protected override void OnActivate()
        {
            // The handler is attached on activation and detached on deactivation, so it is not
            // attached twice when the page is reopened.
            base.OnActivate();
            (this.Parent as IWizardWindow).LeavingPageForward += this.OnLeavingPageForward;
        }

        /// <summary>
        /// Handles the <see cref="IWizardWindow"/> event. When this page is left forward,
        /// its values are saved.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLeavingPageForward(object sender, IWizardScreen e)
        {
            // Save form information only when leaving this page
            if (e == this)
            {
                // LeavingPageForward is raised for every page, so only the page being left saves;
                // going back discards the edits.
                this.Save();
            }
        }

        /// <inheritdoc/>
        protected override void OnDeactivate(bool close)
        {
            (this.Parent as IWizardWindow).LeavingPageForward -= this.OnLeavingPageForward;
            base.OnDeactivate(close);
        }

        /// <summary>
        /// Gets or sets Name generic name of cal.
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                name = value;
                // Raises the change notification on every set, even when the value is equal.
                this.NotifyOfPropertyChange(nameof(Name));
            }
        }

        /// <summary>
        /// Gets or sets description of cal: Hydrophone Platform, position, ect...
        /// </summary>
        public string CalDescription
        {
            get => description;
            set
            {
                description = value;
                this.NotifyOfPropertyChange(nameof(CalDescription));
            }
        }

        /// <inheritdoc/>
        public override void Save()
        {
            // Save the name to the setup config.
            config.Name = Name;
            // Values are copied as entered; empty or null text is not checked here.
            config.Description = CalDescription;
        }
    }
}
