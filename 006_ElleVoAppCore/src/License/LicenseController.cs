/*
 * Chooses and runs the application's license manager. LicenseControllerConfig records which
 * provider to use. Initialize loads a saved copy of that config from application local storage,
 * falling back to KeyLok, and builds the manager through LicenseManagerFactory. UpdateConfig
 * switches to another provider and persists the choice. The controller also listens to
 * AppConfiguration.Changed and copies the license status into the main window title.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Caliburn.Micro;
using ElleVo.AppCore.License.SoftwareKey.Models;
using ElleVo.AppCore.License.ViewModels;
using ElleVo.Framework;
using ElleVo.Framework.LocalStorage;
using ElleVo.Framework.Results;
using ElleVo.Framework.Services;
using Action = System.Action;

namespace ElleVo.AppCore.License
{
    /// <summary>
    /// Equality compares only LicenseType, the one setting this config carries.
    /// </summary>
    internal class LicenseControllerConfig : IEquatable<LicenseControllerConfig>
    {
        public LicenseControllerConfig()
        {
            LicenseType = LicenseProviderType.KeyLok;
        }

        public LicenseControllerConfig(LicenseControllerConfig other)
        {
            this.LicenseType = other.LicenseType;
        }

        public LicenseProviderType LicenseType { get; set; }

        /// <summary>
        /// Pairs each provider type with its display label. The two entries are produced again each
        /// time the sequence is enumerated.
        /// </summary>
        public static IEnumerable<Tuple<LicenseProviderType, string>> LicenseTypes
        {
            get
            {
                yield return Tuple.Create(LicenseProviderType.KeyLok, "KeyLok Dongle");
                yield return Tuple.Create(LicenseProviderType.SoftwareKey, "Cloud Controlled Network Floating License");
            }
        }

        public bool Equals(LicenseControllerConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return LicenseType == other.LicenseType;
        }
    }

    [Export]
    internal class LicenseController : IDisposable
    {
        /// <summary>
        /// Key under which the chosen config is saved in application local storage.
        /// </summary>
        private const string LicenseControllerConfigKey = "LicenseControllerConfig";
        private readonly ILocalStorageProvider storageProvider;
        private readonly AppConfiguration appConfiguration;
        private readonly ILicenseConfiguration licenseConfiguration;

        /// <summary>
        /// This is a field import, so it is still null during the constructor, which already
        /// subscribes to Changed. UpdateMainWindowTitle checks for that.
        /// </summary>
        [Import]
        private IMainWindowTitleParams mainWindowTitleParams;

        [ImportingConstructor]
        public LicenseController(AppConfiguration appConfiguration, ILicenseConfiguration licenseConfiguration, ILocalStorageProvider storageProvider)
        {
            Config = new LicenseControllerConfig();

            this.appConfiguration = appConfiguration;
            this.licenseConfiguration = licenseConfiguration;
            this.storageProvider = storageProvider;

            AppConfiguration = appConfiguration;
            AppConfiguration.Changed += OnApplicationConfigChanged;
        }

        private AppConfiguration AppConfiguration { get; }

        private ILicenseManager LicenseManager { get; set; }

        public LicenseControllerConfig Config { get; private set; }

        /// <summary>
        /// The manager is created only on the first call, but its Initialize runs on every call.
        /// Any failure reading the saved config is swallowed, and the default KeyLok config is
        /// kept.
        /// </summary>
        public void Initialize()
        {
            if (LicenseManager == null)
            {
                try
                {
                    if (storageProvider.ApplicationLocalStorage.Exists(LicenseControllerConfigKey))
                    {
                        Config = storageProvider.ApplicationLocalStorage.Get<LicenseControllerConfig>(LicenseControllerConfigKey);
                    }
                }
                catch 
                {
                    
                }

                LicenseManager = LicenseManagerFactory.Create(Config.LicenseType, appConfiguration, licenseConfiguration, storageProvider);
            }

            LicenseManager.Initialize();
        }

        /// <summary>
        /// A config with the same provider type returns early and leaves the current manager and
        /// the stored config untouched. Otherwise the old manager is disposed before the new one is
        /// created. The choice is stored and persisted only after the new manager has initialized.
        /// </summary>
        public void UpdateConfig(LicenseControllerConfig config)
        {
            if (config.LicenseType == Config.LicenseType)
            {
                return;
            }

            LicenseManager?.Dispose();
            LicenseManager = LicenseManagerFactory.Create(config.LicenseType, appConfiguration, licenseConfiguration, storageProvider);
            LicenseManager.Initialize();
            Config = config;
            storageProvider.ApplicationLocalStorage.Store<LicenseControllerConfig>(LicenseControllerConfigKey, config);
            storageProvider.ApplicationLocalStorage.Persist();
        }

        /// <summary>
        /// A Caliburn coroutine that yields one result showing the license screen bound to this
        /// controller.
        /// </summary>
        public IEnumerable<IResult> ManageLicense()
        {
            yield return Show.Screen<LicenseControllerViewModel>(new LicenseControllerViewModel(this));
        }

        public bool CanManageLicense()
        {
            return true;
        }

        /// <summary>
        /// Initialize must run first, because LicenseManager is null until then.
        /// </summary>
        public Screen CreateManageLicenseViewModel()
        {
            return LicenseManager.CreateManageLicenseViewModel();
        }

        /// <summary>
        /// Changed can be raised on the transition timer thread through SetAsDemo, so this may run
        /// off the UI thread. Exceptions are swallowed so a failed title update does not propagate
        /// back into the licensing code.
        /// </summary>
        private void OnApplicationConfigChanged(object sender, EventArgs e)
        {
            try { UpdateMainWindowTitle(); }
            catch (Exception) { }
        }

        private void UpdateMainWindowTitle()
        {
            if (mainWindowTitleParams == null)
            {
                return;
            }

            // Skips the notification when the title already shows this status.
            if (mainWindowTitleParams.AdditionalInfo == this.AppConfiguration.LicenseInfo.LicenseStatus)
            {
                return;
            }

            mainWindowTitleParams.AdditionalInfo = this.AppConfiguration.LicenseInfo.LicenseStatus;
            mainWindowTitleParams.NotifyChanged();
        }

        /// <summary>
        /// Unsubscribing first stops AppConfiguration from holding or calling this controller after
        /// disposal.
        /// </summary>
        public void Dispose()
        {
            this.AppConfiguration.Changed -= OnApplicationConfigChanged;
            LicenseManager?.Dispose();
        }
    }
}
