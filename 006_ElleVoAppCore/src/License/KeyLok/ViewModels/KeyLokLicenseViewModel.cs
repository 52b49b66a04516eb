using System;
using Caliburn.Micro;
using ElleVo.AppCore.License.KeyLok.Models;
using ElleVo.Configuration.License;

namespace ElleVo.AppCore.License.KeyLok.ViewModels
{
    /// <summary>
    /// Shows what the KeyLok dongle manager last read (status, serial number, lease) and lets an
    /// administrator reprogram the dongle from an AUTHORIZE.DAT file.
    /// </summary>
    internal sealed class KeyLokLicenseViewModel : Screen
    {
        private readonly LicenseManager licenseManager;

        public KeyLokLicenseViewModel(LicenseManager licenseManager)
        {
            this.licenseManager = licenseManager;
            DisplayName = "KeyLok Dongle";
        }

        public ILicenseInfo LicenseInfo => licenseManager.AppConfiguration.LicenseInfo;

        public void ManageLicense()
        {
            licenseManager.ManageLicense();
        }

        public bool CanManageLicense => licenseManager.CanManageLicense();

        protected override void OnActivate()
        {
            base.OnActivate();
            // The manager polls the dongle on its own timer; every query ends with Changed.
            licenseManager.AppConfiguration.Changed += OnAppConfigurationChanged;
        }

        protected override void OnDeactivate(bool close)
        {
            licenseManager.AppConfiguration.Changed -= OnAppConfigurationChanged;
            base.OnDeactivate(close);
        }

        private void OnAppConfigurationChanged(object sender, EventArgs e)
        {
            NotifyOfPropertyChange(() => LicenseInfo);
        }
    }
}
