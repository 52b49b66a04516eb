/*
 * Edits the MiniTilt options on buffered copies. Assigning MiniTiltConfiguration loads its three
 * flags into local fields, and the view binds to the Is* properties. The configuration itself
 * changes only when Save copies the fields back, which ConfigureViewModel does on OK. The
 * hundredths-digit option is hidden while decimal points are enabled.
 */
using Caliburn.Micro;
using ElleVo.IO.CdlGyro.Models;
using System.Windows;
using ElleVo.Common.Helpers;

namespace ElleVo.IO.CdlGyro.ViewModels
{
    public class ConfigureMiniTiltViewModel : Screen
    {
        private MiniTiltConfiguration miniTiltConfiguration;
        private bool isSwapPolarity;
        private bool isIncludesDecimalPoints;
        private bool isIncludesHundredthsDigit;

        public ConfigureMiniTiltViewModel(MiniTiltConfiguration miniTiltConfiguration)
        {
            MiniTiltConfiguration = miniTiltConfiguration;
        }

        public MiniTiltConfiguration MiniTiltConfiguration
        {
            get => miniTiltConfiguration;
            set
            {
                // This is a reference comparison: reassigning the same instance does not reload,
                // so pending edits survive. A null value throws when SwapPolarity is read.
                if (value != miniTiltConfiguration)
                {
                    miniTiltConfiguration = value;
                    IsSwapPolarity = miniTiltConfiguration.SwapPolarity;
                    IsIncludesDecimalPoints = miniTiltConfiguration.IncludesDecimalPoints;
                    IsIncludesHundredthsDigit = miniTiltConfiguration.IncludesHundredthsDigit;
                }
            }
        }

        public bool IsSwapPolarity
        {
            get => isSwapPolarity;
            set
            {
                if (value != isSwapPolarity)
                {
                    isSwapPolarity = value;
                    NotifyOfPropertyChange(nameof(IsSwapPolarity));
                }
            }
        }

        public bool IsIncludesDecimalPoints
        {
            get => isIncludesDecimalPoints;
            set
            {
                if (value != isIncludesDecimalPoints)
                {
                    isIncludesDecimalPoints = value;
                    NotifyOfPropertyChange(nameof(IsIncludesDecimalPoints));
                    // IsIncludesHundredthsDigitVisible is derived from this flag, so its binding
                    // must be told to refresh too.
                    NotifyOfPropertyChange(nameof(IsIncludesHundredthsDigitVisible));
                }
            }
        }

        public Visibility IsIncludesHundredthsDigitVisible
        {
            get
            {
                // Example: with decimal points on, the option is Collapsed, but its last value is
                // still written by Save.
                if(IsIncludesDecimalPoints)
                {
                    return Visibility.Collapsed;
                }                
                return Visibility.Visible;
            }
        }

        public bool IsIncludesHundredthsDigit
        {
            get => isIncludesHundredthsDigit;
            set
            {
                if (value != isIncludesHundredthsDigit)
                {
                    isIncludesHundredthsDigit = value;
                    NotifyOfPropertyChange(nameof(IsIncludesHundredthsDigit));
                }
            }
        }

        /// <summary>
        /// Writes all three flags, including a hidden hundredths value, into the configuration
        /// given to the setter.
        /// </summary>
        public void Save()
        {
            miniTiltConfiguration.SwapPolarity = IsSwapPolarity;
            miniTiltConfiguration.IncludesDecimalPoints = IsIncludesDecimalPoints;
            miniTiltConfiguration.IncludesHundredthsDigit = IsIncludesHundredthsDigit;
        }
    }
}
