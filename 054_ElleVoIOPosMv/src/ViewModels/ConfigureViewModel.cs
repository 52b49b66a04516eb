using Caliburn.Micro;
using ElleVo.IO.PosMv.Models;
using ElleVo.Geodetics;

namespace ElleVo.IO.PosMv.ViewModels
{
    /// <summary>
    /// Dialog view model that edits a Config instance directly; callers pass a copy so that
    /// cancelling leaves the device's own settings untouched.
    /// </summary>
    internal class ConfigureViewModel : Screen
    {
        public ConfigureViewModel(Config config)
        {
            DisplayName = "PosMv Configuration";
            // The setters below write straight into this object, so no separate apply step exists
            // when the dialog closes.
            Config = config;

            // Initialize horizontal CRS options from Geodesy
            HorizontalCrsOptions = new BindableCollection<IHorizontalCrs>();
            // Only geographic 2D systems are offered, and the list is taken once at construction,
            // so systems added to Geodesy later do not appear.
            HorizontalCrsOptions.AddRange(Geodesy.Instance.Geographic2DSystems);
        }

        /// <summary>
        /// Gets the configuration settings for the POS
        /// </summary>
        public Config Config { get; private set; }

        /// <summary>
        /// Gets or sets whether to use CRC checksum verification
        /// </summary>
        public bool UseChecksum
        {
            get { return Config.UseChecksum; }
            set 
            { 
                Config.UseChecksum = value;
                NotifyOfPropertyChange(nameof(UseChecksum));
            }
        }

        /// <summary>
        /// Gets or sets whether to use POS timestamp for all messages
        /// </summary>
        public bool UseMessageTime
        {
            get { return Config.UseMessageTime; }
            set 
            { 
                Config.UseMessageTime = value;
                NotifyOfPropertyChange(nameof(UseMessageTime));
            }
        }

        /// <summary>
        /// Gets or sets whether to only publish data when aligned
        /// </summary>
        public bool OnlyPublishIfAligned
        {
            get { return Config.OnlyPublishIfAligned; }
            set 
            { 
                Config.OnlyPublishIfAligned = value;
                NotifyOfPropertyChange(nameof(OnlyPublishIfAligned));
            }
        }

        /// <summary>
        /// Gets the collection of available horizontal coordinate reference systems
        /// </summary>
        public BindableCollection<IHorizontalCrs> HorizontalCrsOptions { get; }

        /// <summary>
        /// Gets or sets the horizontal coordinate reference system code
        /// </summary>
        public int CrsCode
        {
            // Holds a numeric code rather than an IHorizontalCrs, so the view has to map the
            // selected option to its code.
            get { return Config.CrsCode; }
            set 
            { 
                Config.CrsCode = value;
                NotifyOfPropertyChange(nameof(CrsCode));
            }
        }

        /// <summary>
        /// Called when the OK button is clicked
        /// </summary>
        public void Ok()
        {
            // Closing with true is what lets the caller treat the edited copy as accepted.
            TryClose(true);
        }
    }
}
