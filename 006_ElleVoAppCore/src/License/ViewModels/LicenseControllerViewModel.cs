/*
 * Screen that shows the license controller's current settings and hosts the view model of the
 * active license provider. It edits a copy of the controller's config. ChangeLicenseProvider
 * pushes that copy to the controller and then rebuilds both the copy and the hosted view model
 * from the controller.
 */
using Caliburn.Micro;

namespace ElleVo.AppCore.License.ViewModels
{
    internal sealed class LicenseControllerViewModel : Screen
    {
        private Screen licenseViewModel;

        public LicenseControllerViewModel(LicenseController licenseController)
        {
            this.LicenseController = licenseController;
            DisplayName = "License Information";
            UpdateFromModel();
        }

        public LicenseController LicenseController { get; }

        public LicenseControllerConfig Config { get; private set; }

        public BindableCollection<System.Tuple<LicenseProviderType, string>> LicenseTypes
        {
            get
            {
                // A new collection is built on every read from the static list of provider types
                // and their names.
                return new BindableCollection<System.Tuple<LicenseProviderType, string>>(LicenseControllerConfig.LicenseTypes);
            }
        }

        public LicenseProviderType LicenseType
        {
            get { return Config.LicenseType; }
            set
            {
                // An unchanged value returns early so that no change notifications are raised.
                if (Config.LicenseType == value)
                {
                    return;
                }
                Config.LicenseType = value;
                NotifyOfPropertyChange(() => LicenseType);
                // Also raised so that bindings re-query the Caliburn guard for
                // ChangeLicenseProvider.
                NotifyOfPropertyChange(() => CanChangeLicenseProvider);
            }
        }

        public Screen LicenseViewModel
        {
            get { return licenseViewModel; }
            set
            {
                if (licenseViewModel == value)
                {
                    return;
                }
                // The outgoing screen is deactivated with close set to true before the incoming
                // one is activated.
                licenseViewModel.TryDeactivate(true);
                licenseViewModel = value;
                licenseViewModel.TryActivate();
                NotifyOfPropertyChange(() => LicenseViewModel);
            }
        }

        public void ChangeLicenseProvider()
        {
            LicenseController.UpdateConfig(Config);
            UpdateFromModel();
        }

        /// <summary>
        /// Only an administrator can apply a different provider.
        /// </summary>
        public bool CanChangeLicenseProvider => Common.Security.IsAdministrator;

        private void UpdateFromModel()
        {
            Config = new LicenseControllerConfig(LicenseController.Config);
            LicenseViewModel = LicenseController.CreateManageLicenseViewModel();
        }

        public void Ok()
        {
            TryClose();
        }
    }
}
