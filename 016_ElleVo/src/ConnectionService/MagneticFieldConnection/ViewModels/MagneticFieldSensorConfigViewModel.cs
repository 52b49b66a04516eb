using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.ConnectionService.MagneticFieldConnection.Models;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Helpers;
using System.Windows;
using ElleVo.Common.SciColor;

#pragma warning disable IDE1006 // Disable Naming Styles

namespace ElleVo.ConnectionService.MagneticFieldConnection.ViewModels
{
    /// <summary>
    /// View-Model for the <see cref="MagneticFieldSensorConfig"/> class
    /// </summary>
    internal class MagneticFieldSensorConfigViewModel : Screen
    {
        /// <summary>
        /// Stays null for remote configs, because it is only looked up when isLocal is true.
        /// </summary>
        private DataSource _dataSource;
        private PaletteOption _paletteOption;

        /// <summary>
        /// Constructor. Creates a new instance of the <see cref="MagneticFieldSensorConfigViewModel"/> class
        /// </summary>
        /// <param name="config">The sensor configuration to view/edit</param>
        /// <param name="availableDataSources">All available data sources for a dropdown list</param>
        /// <param name="paletteOptions">All available color palettes for a dropdown list</param>
        /// <param name="isLocal">Whether it is local or remote</param>
        /// <exception cref="ArgumentNullException">If <paramref name="config"/> is null</exception>
        public MagneticFieldSensorConfigViewModel(MagneticFieldSensorConfig config, IObservableCollection<DataSource<MagneticFieldObservation>> availableDataSources,
            IObservableCollection<PaletteOption> paletteOptions, bool isLocal = true)
        {
            Config = config ?? throw new ArgumentNullException(nameof(config));

            // Remote configs hide the data-source and lever-arm controls and leave
            // AvailableDataSources null.
            if (isLocal)
            {
                LocalVisibility = Visibility.Visible;

                AvailableDataSources = availableDataSources;
                // If the configured source is not available, the None source is selected.
                _dataSource = AvailableDataSources.FirstOrDefault(i => i.Id == config.DataSourceId) ?? DataSource<MagneticFieldObservation>.None;
            }
            else
            {
                LocalVisibility = Visibility.Collapsed;
            }

            PaletteOptions = paletteOptions;
            // An unknown palette name falls back to the first option; an empty option list makes
            // First throw.
            _paletteOption = PaletteOptions.FirstOrDefault(i => i.Name == config.Palette) ?? PaletteOptions.First();
        }

        /// <summary>
        /// Gets the specified configuration
        /// </summary>
        public MagneticFieldSensorConfig Config { get; }

        /// <summary>
        /// Gets whether the data source and leverarm controls are visible
        /// </summary>
        public Visibility LocalVisibility { get; }

        /// <summary>
        /// Gets or sets the name of the configuration
        /// </summary>
        public string Name
        {
            get => Config.Name;
            set
            {
                if (Config.Name == value) return;
                Config.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        /// <summary>
        /// Gets or sets whether the configuration is enabled
        /// </summary>
        public bool IsEnabled
        {
            get => Config.IsEnabled;
            set
            {
                if (Config.IsEnabled == value) return;
                Config.IsEnabled = value;
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// Gets the available data sources to the user
        /// </summary>
        public IObservableCollection<DataSource<MagneticFieldObservation>> AvailableDataSources { get; }

        /// <summary>
        /// Gets or sets the selected data source from the user
        /// </summary>
        public DataSource DataSource
        {
            get => _dataSource;
            set
            {
                // Reference comparison; selecting the same object again changes nothing.
                if (_dataSource == value)
                {
                    return;
                }
                _dataSource = value;
                // Clearing the selection stores Guid.Empty in the config.
                Config.DataSourceId = _dataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(DataSource));
            }
        }

        /// <summary>
        /// Gets or sets the x-component of the lever arm vector
        /// </summary>
        public Length Dx
        {
            get => Config.LeverArm.X;
            set
            {
                // Writing through LeverArm only changes the config if LeverArm is a reference
                // type.
                if (Config.LeverArm.X == value) return;
                Config.LeverArm.X = value;
                NotifyOfPropertyChange(nameof(Dx));
                // The display string is derived from all three components, so it is refreshed
                // whenever one of them changes.
                NotifyOfPropertyChange(nameof(LeverArmDisplayString));
            }
        }

        /// <summary>
        /// Gets or sets the y-component of the lever arm vector
        /// </summary>
        public Length Dy
        {
            get => Config.LeverArm.Y;
            set
            {
                if (Config.LeverArm.Y == value) return;
                Config.LeverArm.Y = value;
                NotifyOfPropertyChange(nameof(Dy));
                NotifyOfPropertyChange(nameof(LeverArmDisplayString));
            }
        }

        /// <summary>
        /// Gets or sets the z-component of the lever arm vector
        /// </summary>
        public Length Dz
        {
            get => Config.LeverArm.Z;
            set
            {
                if (Config.LeverArm.Z == value) return;
                Config.LeverArm.Z = value;
                NotifyOfPropertyChange(nameof(Dz));
                NotifyOfPropertyChange(nameof(LeverArmDisplayString));
            }
        }

        /// <summary>
        /// Gets the display string of the lever arm geometry
        /// </summary>
        public string LeverArmDisplayString
        {
            get => Config.LeverArm.DisplayString;
        }

        public Length BinSize
        {
            get => Config.BinSize;
            set
            {
                // Values outside the config's bin-size limits are clamped, with no change
                // notification, so a bound view can go on showing the unclamped value.
                Config.BinSize = MathHelpers.Clamp(value,
                    MagneticFieldSensorConfig.MinBinSize,
                    MagneticFieldSensorConfig.MaxBinSize);
            }
        }

        public IObservableCollection<PaletteOption> PaletteOptions { get; }

        public PaletteOption Palette
        {
            get => _paletteOption;
            set
            {
                _paletteOption = value;
                // A null selection stores "inferno" in the config, while the getter still returns
                // null.
                Config.Palette = _paletteOption?.Name ?? "inferno";
            }
        }

        /// <summary>
        /// The range properties write straight to the config without raising change notifications.
        /// </summary>
        public bool AutoRange
        {
            get => Config.AutoRange;
            set => Config.AutoRange = value;
        }

        public float MinRange
        {
            get => Config.MinRange;
            set => Config.MinRange = value;
        }

        public float MaxRange
        {
            get => Config.MaxRange;
            set => Config.MaxRange = value;
        }
    }
}
