/*
 * Wizard page for the vertical CRS. It hosts a ConfigureVerticalCrsViewModel built on the shared
 * GeodesyModel and saves both when the page is saved.
 */
using ElleVo.Framework;
using ElleVo.Geodetics.LocalizedResources;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.ViewModels
{
    internal class VerticalCrsWizardPageViewModel : WizardScreen
    {
        private readonly GeodesyModel geodesy;
        private ConfigureVerticalCrsViewModel configureVerticalCrsViewModel;

        public VerticalCrsWizardPageViewModel(GeodesyModel geodesy)
        {
            this.geodesy = geodesy;

            // Built without dialog buttons; this page's Save triggers its save instead.
            configureVerticalCrsViewModel = new ConfigureVerticalCrsViewModel(geodesy, DialogButtons.None);

            DisplayName = Strings.VerticalCRS;
            Priority = 11;
        }

        public ConfigureVerticalCrsViewModel ConfigureVerticalCrsViewModel
        {
            get {
                return configureVerticalCrsViewModel;
            }
        }

        public override void Save()
        {
            // The child saves first, and then the configuration of the same GeodesyModel is
            // written.
            configureVerticalCrsViewModel.Save();
            GeodesyModule.SaveConfig(geodesy, null);
        }
    }
}
