/*
 * Wraps a SecureConfiguration model for binding. Every property except the read-only UID reads and
 * writes the wrapped model directly, so the view model keeps no state of its own. Create turns a
 * null model into a null view model, while the constructor rejects null with
 * ArgumentNullException.
 */
using System;
using System.ComponentModel;
using ElleVo.Acoustics.Models;
using ElleVo.Common.ViewModel;
using SecureConfiguration = ElleVo.Acoustics.Models.SecureConfiguration;

namespace ElleVo.Acoustics.ViewModels
{
    [DisplayName("Secure Configuration")]
    public class SecureConfigurationViewModel : BindableObject
    {
        /// <summary>
        /// Use this factory where the model may be absent, since it returns null instead of
        /// throwing.
        /// </summary>
        public static SecureConfigurationViewModel Create(SecureConfiguration secureConfiguration)
        {
            if (secureConfiguration == null)
                return null;
            return new SecureConfigurationViewModel(secureConfiguration);
        }

        SecureConfiguration secureConfiguration;

        public SecureConfigurationViewModel(SecureConfiguration secureConfiguration)
        {
            if (secureConfiguration == null) throw new ArgumentNullException();
            this.secureConfiguration = secureConfiguration;
        }

        public string UID => secureConfiguration.UID;

        /// <summary>
        /// These setters write straight into the model and raise no property-change notification
        /// from this class.
        /// </summary>
        public string HPR
        {
            get => secureConfiguration.HPR;
            set => secureConfiguration.HPR = value;
        }

        public bool BatteryOverride
        {
            get => secureConfiguration.BatteryOverride;
            set => secureConfiguration.BatteryOverride = value;
        }

        public bool CassiusMode
        {
            get => secureConfiguration.CassiusMode;
            set => secureConfiguration.CassiusMode = value;
        }

        public bool IsLocked
        {
            get => secureConfiguration.IsLocked;
            set => secureConfiguration.IsLocked = value;
        }

        public bool StoreToEEProm
        {
            get => secureConfiguration.StoreToEEProm;
            set => secureConfiguration.StoreToEEProm = value;
        }
    }
}
