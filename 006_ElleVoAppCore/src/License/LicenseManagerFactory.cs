/*
 * Builds the license manager for a provider. KeyLok gives a LicenseManager, which needs only the
 * app configuration. SoftwareKey gives a CloudNetworkLicense, which also takes the license
 * configuration and local storage.
 */
using System.Configuration;
using ElleVo.AppCore.License.KeyLok.Models;
using ElleVo.AppCore.License.SoftwareKey.Models;
using ElleVo.Framework.LocalStorage;

namespace ElleVo.AppCore.License
{
    internal static class LicenseManagerFactory
    {
        /// <summary>
        /// The licenseType app setting is upper-cased before matching, so "softwareKey" becomes
        /// "SOFTWAREKEY" and gives a CloudNetworkLicense. A missing setting or an unknown value
        /// gives KeyLok.
        /// </summary>
        public static ILicenseManager Create(AppConfiguration appConfiguration, ILicenseConfiguration licenseConfiguration, ILocalStorageProvider storageProvider)
        {
            // Create the license manager depending upon the app configuration key 'licenseType' e.g., <add key="licenseType" value="softwareKey" />
            // Defaults to KeyLok
            switch (ConfigurationManager.AppSettings["licenseType"]?.ToUpperInvariant() ?? "KEYLOK")
            {
                case "SOFTWAREKEY":
                    return new CloudNetworkLicense(licenseConfiguration, appConfiguration, storageProvider);
                case "KEYLOK":
                default:
                    return new LicenseManager(appConfiguration);
            }
        }

        /// <summary>
        /// Any enum value other than the two listed also falls back to KeyLok. LicenseController
        /// uses this overload with its stored config.
        /// </summary>
        public static ILicenseManager Create(LicenseProviderType licenseType, AppConfiguration appConfiguration, ILicenseConfiguration licenseConfiguration, ILocalStorageProvider storageProvider)
        {
            // Defaults to KeyLok
            switch (licenseType)
            {
                case LicenseProviderType.KeyLok:
                    return new LicenseManager(appConfiguration);
                case LicenseProviderType.SoftwareKey:
                    return new CloudNetworkLicense(licenseConfiguration, appConfiguration, storageProvider);
                default:
                    return new LicenseManager(appConfiguration);
            }
        }
    }
}
