/*
 * A wizard page that hosts a ConfigureHorizontalCrsViewModel for the geodesy model. Save writes
 * the model's configuration through GeodesyModule.SaveConfig.
 */
using ElleVo.Framework;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.ViewModels
{
    internal class HorizontalCrsWizardPageViewModel : WizardScreen
    {
        private readonly GeodesyModel geodesy;

        private ConfigureHorizontalCrsViewModel configureHorizontalCrsViewModel;

        public HorizontalCrsWizardPageViewModel(GeodesyModel geodesy)
        {
            this.geodesy = geodesy;

            // The editor is created once and kept for the page's lifetime, so its edits survive
            // moving between wizard pages.
            configureHorizontalCrsViewModel = new ConfigureHorizontalCrsViewModel(geodesy, false);

            DisplayName = ElleVo.Geodetics.LocalizedResources.Strings.HorizontalCRS;
            Priority = 10;
        }

        #region Bound Properties

        public ConfigureHorizontalCrsViewModel ConfigureHorizontalCrsViewModel => configureHorizontalCrsViewModel;

        #endregion Bound Properties

        #region Public Methods

        public override void Save()
        {
            GeodesyModule.SaveConfig(geodesy, null);
        }
        #endregion Public Methods
    }
}
