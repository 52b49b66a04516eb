/*
 * Edits a magnetic field calculation config in place for a config form. The scalar properties read
 * and write straight through to the config object, while the sensor list is mirrored as one view
 * model per sensor config. The add, remove, insert and move actions change the config's sensor
 * list and the Sensors collection together at the same index, so both keep the same order. Adding,
 * removing and inserting need supervisor rights; moving only needs a selection. The data source
 * and palette lists are built once and shared by every sensor view model.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.SciColor;
using ElleVo.ConnectionService.MagneticFieldConnection.Models;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ElleVo.ConnectionService.MagneticFieldConnection.ViewModels
{
    internal class MagneticFieldCalculationConfigViewModel : Screen
    {
        private readonly BindableCollection<DataSource<MagneticFieldObservation>> _magneticFieldDataSources;
        private readonly BindableCollection<PaletteOption> _paletteOptions;

        private DataSource _referenceBodyStateSource;
        private MagneticFieldSensorConfigViewModel _selectedSensor;
        private RelayCommand _addCommand;
        private RelayCommand _removeCommand;      
        private RelayCommand _insertCommand;
        private ICommand _moveUpCommand;
        private RelayCommand _moveDownCommand;

        public MagneticFieldCalculationConfigViewModel(MagneticFieldCalculationConfig config, bool isLocal = true)
        {
            DisplayName = "Config";

            Config = config;

            // Taken once at construction; this same collection is passed to every sensor view
            // model, including those added later.
            _magneticFieldDataSources = new BindableCollection<DataSource<MagneticFieldObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<MagneticFieldObservation>());

            if (isLocal)
            {
                LocalVisibility = Visibility.Visible;
                AvailableBodyDataSources = new BindableCollection<BodyStateDataSource>(RealTimeObservationService.Instance.AllBodyStateDataSources());
                // If no source has the stored id, the picker starts empty. When not local,
                // AvailableBodyDataSources is never set and stays null.
                _referenceBodyStateSource = AvailableBodyDataSources.FirstOrDefault(i => i.Id == config.ReferenceBodyDataSourceId);
            }
            else
            {
                LocalVisibility = Visibility.Collapsed;
            }

            _paletteOptions = new BindableCollection<PaletteOption>(Palette.PaletteOptions);

            // Built in the config's order, so index i of Sensors lines up with index i of
            // Config.Sensors, which the list commands rely on.
            Sensors = new ObservableCollection<MagneticFieldSensorConfigViewModel>(config.Sensors.Select(i => new MagneticFieldSensorConfigViewModel(i, _magneticFieldDataSources, _paletteOptions, isLocal)));
        }

        /// <summary>
        /// Magnetic Field <see cref="MagneticFieldCalculationConfig"/>.
        /// </summary>
        public MagneticFieldCalculationConfig Config { get; }

        public Visibility LocalVisibility { get; }
           
        /// <summary>
        /// Name of the Magnetic Field calculation.
        /// </summary>
        public string Name
        {
            get { return Config.Name; }
            set
            {
                if (Config.Name == value)
                    return;

                Config.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        /// <summary>
        /// Description of the Magnetic Field calculation.
        /// </summary>
        public string Description
        {
            get { return Config.Description; }
            set
            {
                if (Config.Description == value)
                    return;

                Config.Description = value;
                NotifyOfPropertyChange(nameof(Description));
            }
        }

        /// <summary>
        /// Enables the Magnetic Field connection.
        /// </summary>
        public bool IsEnabled
        {
            get { return Config.IsEnabled; }
            set
            {
                if (Config.IsEnabled == value)
                    return;

                Config.IsEnabled = value;
                NotifyOfPropertyChange(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// List of available <see cref="BodyStateDataSource"/>s.
        /// </summary>
        public ObservableCollection<BodyStateDataSource> AvailableBodyDataSources { get; }

        /// <summary>
        /// Currently selected reference body state <see cref="DataSource"/>.
        /// </summary>
        public DataSource ReferenceBodyStateSource
        {
            get { return _referenceBodyStateSource; }
            set
            {
                // Compares by reference, so only a different object counts as a change.
                if (_referenceBodyStateSource == value)
                    return;

                _referenceBodyStateSource = value;
                // Clearing the selection stores Guid.Empty as the id.
                Config.ReferenceBodyDataSourceId = _referenceBodyStateSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(ReferenceBodyStateSource));
            }
        }

        /// <summary>
        /// List of sensor <see cref="MagneticFieldSensorConfigViewModel"/>s.
        /// </summary>
        public ObservableCollection<MagneticFieldSensorConfigViewModel> Sensors { get; }

        /// <summary>
        /// Currently selected Sensor in the data grid.
        /// </summary>
        public MagneticFieldSensorConfigViewModel SelectedSensor
        {
            get { return _selectedSensor; }
            set
            {
                if (_selectedSensor == value)
                    return;

                _selectedSensor = value;
                NotifyOfPropertyChange(nameof(SelectedSensor));
            }
        }

        public ICommand AddCommand => _addCommand ?? (_addCommand = new RelayCommand(param => Add(), param => CanAdd()));

        public void Add()
        {
            // CreateNext gets the last sensor, or null when the list is empty. The new sensor goes
            // at the end of both lists and becomes selected.
            MagneticFieldSensorConfig lastSensor = Config.Sensors.LastOrDefault();
            MagneticFieldSensorConfig config = MagneticFieldSensorConfig.CreateNext(lastSensor);

            Config.Sensors.Add(config);
            MagneticFieldSensorConfigViewModel configVM = new MagneticFieldSensorConfigViewModel(config, _magneticFieldDataSources, _paletteOptions, true);
            Sensors.Add(configVM);
            SelectedSensor = configVM;
        }

        /// <summary>
        /// Only supervisors may add; unlike remove and insert, no selection is needed.
        /// </summary>
        public bool CanAdd() => Security.IsSupervisor;

        public ICommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(param => Remove(), param => CanRemove()));

        public void Remove()
        {
            if (SelectedSensor == null)
                return;

            // The config entry is removed before the index lookup, but the index comes from
            // Sensors, which still holds the selected view model at that point.
            Config.Sensors.Remove(SelectedSensor.Config);
            var index = Sensors.IndexOf(SelectedSensor);
            Sensors.RemoveAt(index);
            
            // Selection moves to the previous row or stays at row 0. Removing index 3 of 5 leaves
            // 4 items and selects index 2; removing index 0 clamps -1 to 0; removing the only item
            // gives -1 and clears the selection.
            index = Sensors.Count == 0 ? -1 : MathHelpers.Clamp(index - 1, 0, Sensors.Count - 1);
            SelectedSensor = index != -1 ? Sensors[index] : null;
        }

        public bool CanRemove() => SelectedSensor != null && Security.IsSupervisor;
              
        public ICommand InsertCommand => _insertCommand ?? (_insertCommand = new RelayCommand(param => Insert(), param => CanInsert()));

        public void Insert()
        {
            // Checked again because Insert is public and can be called without going through the
            // command.
            if (!CanInsert())
                return;

            // The new sensor is made from the selected one and placed at its index, so it lands
            // before the selected sensor, which moves down by one in both lists.
            MagneticFieldSensorConfig config = MagneticFieldSensorConfig.CreateNext(SelectedSensor.Config);
            var index = Sensors.IndexOf(SelectedSensor);
            Config.Sensors.Insert(index, config);

            MagneticFieldSensorConfigViewModel configVM = new MagneticFieldSensorConfigViewModel(config, _magneticFieldDataSources, _paletteOptions, true);
            Sensors.Insert(index, configVM);
            SelectedSensor = configVM;
        }

        public bool CanInsert() => SelectedSensor != null && Security.IsSupervisor;

        public ICommand MoveUpCommand => _moveUpCommand ?? (_moveUpCommand = new RelayCommand(param => MoveUp(), param => CanMoveUp()));

        private void MoveUp()
        {
            if (!CanMoveUp())
                return;

            var index = Sensors.IndexOf(SelectedSensor);
            if (index > 0)
            {
                // Swaps the selected sensor with the one above in both lists. At index 2, the view
                // model moves to 1, config[2] takes the old config[1], and config[1] takes the
                // selected config.
                Sensors.Move(index, index - 1);
                Config.Sensors[index] = Config.Sensors[index - 1];
                Config.Sensors[index - 1] = SelectedSensor.Config;
            }
        }

        /// <summary>
        /// Disabled with no selection or when the selected sensor is already first.
        /// </summary>
        private bool CanMoveUp() => SelectedSensor != null && Sensors.IndexOf(SelectedSensor) != 0;

        public ICommand MoveDownCommand => _moveDownCommand ?? (_moveDownCommand = new RelayCommand(param => MoveDown(), param => CanMoveDown()));

        private void MoveDown()
        {
            if (!CanMoveDown())
                return;

            var index = Sensors.IndexOf(SelectedSensor);
            if (index < Sensors.Count - 1)
            {
                // Mirror of MoveUp. At index 1 of 4, the view model moves to 2, config[1] takes
                // the old config[2], and config[2] takes the selected config.
                Sensors.Move(index, index + 1);
                Config.Sensors[index] = Config.Sensors[index + 1];
                Config.Sensors[index + 1] = SelectedSensor.Config;
            }
        }

        /// <summary>
        /// Disabled with no selection or when the selected sensor is already last.
        /// </summary>
        private bool CanMoveDown() => SelectedSensor != null && Sensors.Last() != SelectedSensor;
    }
}
