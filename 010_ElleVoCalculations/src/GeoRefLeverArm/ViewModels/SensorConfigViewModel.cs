/*
 * Wraps one SensorConfig for editing: its name, enabled flag and lever-arm data source, plus its
 * lever-arm offset and rotation, each split into X, Y and Z components. Setters write straight
 * into the config object passed in, so whoever holds that config sees each change at once. The
 * caller supplies the list of data sources, which can be shared between sensors.
 */
using System;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Calculations.GeoRefLeverArm.Models;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.GeoRefLeverArm.ViewModels
{
    internal class SensorConfigViewModel : Screen
    {
        private DataSource _dataSource;

        public SensorConfigViewModel(SensorConfig config, IObservableCollection<DataSource<LeverArmObservation>> availableDataSources)
        {
            // A null config is rejected here, since every property reads from it.
            Config = config ?? throw new ArgumentNullException(nameof(config));
            AvailableDataSources = availableDataSources;
            // A stored id without a matching source falls back to
            // DataSource<LeverArmObservation>.None rather than null.
            _dataSource = AvailableDataSources.FirstOrDefault(i => i.Id == config.DataSourceId) ?? DataSource<LeverArmObservation>.None;
        }

        public SensorConfig Config { get; }

        public Visibility LocalVisibility { get; }

        public string Name
        {
            get => Config.Name;
            set
            {
                if (Config.Name == value) { return; }
                Config.Name = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsEnabled
        {
            get => Config.IsEnabled;
            set
            {
                if (Config.IsEnabled == value) { return; }
                Config.IsEnabled = value;
                NotifyOfPropertyChange();
            }
        }

        public IObservableCollection<DataSource<LeverArmObservation>> AvailableDataSources { get; }

        public DataSource DataSource
        {
            get => _dataSource;
            set
            {
                if (_dataSource == value) { return; }
                _dataSource = value;
                // Setting null stores Guid.Empty as the data source id.
                Config.DataSourceId = _dataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
            }
        }

        public Length Dx
        {
            get => Config.LeverArm.X;
            set
            {
                // Each lever-arm component setter changes the value in place. It also raises a
                // change for LeverArmDisplayString, which is read from the same lever arm.
                if (Config.LeverArm.X == value) { return; }
                Config.LeverArm.X = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(LeverArmDisplayString));
            }
        }

        public Length Dy
        {
            get => Config.LeverArm.Y;
            set
            {
                if (Config.LeverArm.Y == value) { return; }
                Config.LeverArm.Y = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(LeverArmDisplayString));
            }
        }

        public Length Dz
        {
            get => Config.LeverArm.Z;
            set
            {
                if (Config.LeverArm.Z == value) { return; }
                Config.LeverArm.Z = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(LeverArmDisplayString));
            }
        }

        /// <summary>
        /// Computed from the lever arm on every read, so it relies on the Dx, Dy and Dz setters for
        /// its change notifications.
        /// </summary>
        public string LeverArmDisplayString => Config.LeverArm.DisplayString;

        public Angle Rx
        {
            get => Config.Rotation.X;
            set
            {
                // Rotation components follow the same pattern and also raise
                // RotationDisplayString.
                if (Config.Rotation.X == value) { return; }
                Config.Rotation.X = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(RotationDisplayString));
            }
        }

        public Angle Ry
        {
            get => Config.Rotation.Y;
            set
            {
                if (Config.Rotation.Y == value) { return; }
                Config.Rotation.Y = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(RotationDisplayString));
            }
        }

        public Angle Rz
        {
            get => Config.Rotation.Z;
            set
            {
                if (Config.Rotation.Z == value) { return; }
                Config.Rotation.Z = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(RotationDisplayString));
            }
        }

        /// <summary>
        /// Read from the rotation on every access; Rx, Ry and Rz raise its change notification.
        /// </summary>
        public string RotationDisplayString => Config.Rotation.DisplayString;
    }
}
