/*
 * Edits a calculation config in the UI: its name, description, enabled flag, reference rigid body
 * and an ordered list of sensors. Each SensorConfigViewModel in Sensors wraps the SensorConfig at
 * the same position in Config.Sensors, so every add, remove, insert and move changes both lists
 * the same way. Lever-arm data sources are read once from the real-time observation service and
 * shared by all sensor view models. Commands are created on first use, and add, remove and insert
 * are allowed only for supervisors.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Calculations.GeoRefLeverArm.Models;
using SensorConfig = ElleVo.Calculations.GeoRefLeverArm.Models.SensorConfig;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.GeoRefLeverArm.ViewModels
{
    internal class CalculationConfigViewModel : Screen
    {
        /// <summary>
        /// Snapshot of the lever-arm data sources taken in the constructor, handed to every sensor
        /// view model so they all choose from the same list.
        /// </summary>
        private readonly BindableCollection<DataSource<LeverArmObservation>> _leverArmDataSources;
        private IRigidBodyDataProvider _rigidBodyDataProvider;
        private SensorConfigViewModel _selectedSensor;
        private RelayCommand _addCommand;
        private RelayCommand _removeCommand;
        private RelayCommand _insertCommand;
        private RelayCommand _moveDownCommand;
        private ICommand _moveUpCommand;

        public CalculationConfigViewModel(CalculationConfig config, ICalculationProvider calculationProvider)
        {
            DisplayName = "Config";
            Config = config;
            _leverArmDataSources = new BindableCollection<DataSource<LeverArmObservation>>(
                RealTimeObservationService.Instance.AllDataSourcesOfType<LeverArmObservation>());
            RigidBodyDataProviders = new ObservableCollection<IRigidBodyDataProvider>(calculationProvider.GetAllRigidBodyDataProviders());
            // Null when no provider matches the stored ReferenceBodyDataSourceId.
            _rigidBodyDataProvider = RigidBodyDataProviders.FirstOrDefault(i => i.Id == config.ReferenceBodyDataSourceId);
            Sensors = new ObservableCollection<SensorConfigViewModel>(
                config.Sensors.Select(i => new SensorConfigViewModel(i, _leverArmDataSources)));
        }

        public CalculationConfig Config { get; }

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

        public string Description
        {
            get => Config.Description;
            set
            {
                if (Config.Description == value) { return; }
                Config.Description = value;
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

        public ObservableCollection<IRigidBodyDataProvider> RigidBodyDataProviders { get; }

        public IRigidBodyDataProvider RigidBodyDataProvider
        {
            get => _rigidBodyDataProvider;
            set
            {
                _rigidBodyDataProvider = value;
                // Clearing the selection stores Guid.Empty as the reference id.
                Config.ReferenceBodyDataSourceId = value?.Id ?? Guid.Empty;
            }
        }

        public ObservableCollection<SensorConfigViewModel> Sensors { get; }

        public SensorConfigViewModel SelectedSensor
        {
            get => _selectedSensor;
            set
            {
                if (_selectedSensor == value) { return; }
                _selectedSensor = value;
                NotifyOfPropertyChange();
            }
        }

        public ICommand AddCommand => _addCommand ?? (_addCommand = new RelayCommand(
            _ => Add(),
            _ => CanAdd()));

        public void Add()
        {
            // The new sensor is derived from the last configured one, or from null when the list
            // is empty. It is appended to both lists and becomes selected.
            var config = SensorConfig.CreateNext(Config.Sensors.LastOrDefault());
            Config.Sensors.Add(config);
            var sensor = new SensorConfigViewModel(config, _leverArmDataSources);
            Sensors.Add(sensor);
            SelectedSensor = sensor;
        }

        public bool CanAdd() => Security.IsSupervisor;

        public ICommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(
            _ => Remove(),
            _ => CanRemove()));

        public void Remove()
        {
            if (SelectedSensor == null) { return; }
            // Remove from the model list first, then from Sensors by index, so both lists stay
            // aligned.
            Config.Sensors.Remove(SelectedSensor.Config);
            var index = Sensors.IndexOf(SelectedSensor);
            Sensors.RemoveAt(index);
            // Selects the sensor before the removed one, bounded by the remaining count. Removing
            // index 2 of 3 selects index 1. Removing index 0 gives -1, so the new first sensor is
            // chosen. Removing the only sensor leaves SelectedSensor null.
            index = (index - 1).Clamp(-1, Sensors.Count - 1);
            if (index != -1)
            {
                SelectedSensor = Sensors[index];
            }
            else
            {
                SelectedSensor = Sensors.FirstOrDefault();
            }
        }

        public bool CanRemove() => SelectedSensor != null && Security.IsSupervisor;

        public ICommand InsertCommand => _insertCommand ?? (_insertCommand = new RelayCommand(
            _ => Insert(),
            _ => CanInsert()));

        public void Insert()
        {
            if (!CanInsert()) { return; }
            // The new sensor derives from the selected one and takes its index, so the selected
            // sensor shifts down one place. For example, with index 1 selected, the new sensor
            // goes to 1 and the old one moves to 2.
            var config = SensorConfig.CreateNext(SelectedSensor.Config);
            var index = Sensors.IndexOf(SelectedSensor);
            Config.Sensors.Insert(index, config);
            var sensor = new SensorConfigViewModel(config, _leverArmDataSources);
            Sensors.Insert(index, sensor);
            SelectedSensor = sensor;
        }

        public bool CanInsert() => SelectedSensor != null && Security.IsSupervisor;

        public ICommand MoveUpCommand => _moveUpCommand ?? (_moveUpCommand = new RelayCommand(
            _ => MoveUp(),
            _ => CanMoveUp()));

        private void MoveUp()
        {
            if (!CanMoveUp()) { return; }
            var index = Sensors.IndexOf(SelectedSensor);
            if (index <= 0) { return; } // Already at beginning.
            // Sensors.Move reorders the view models, and the two assignments swap the matching
            // SensorConfig entries so Config.Sensors keeps the same order.
            Sensors.Move(index, index - 1);
            Config.Sensors[index] = Config.Sensors[index - 1];
            Config.Sensors[index - 1] = SelectedSensor.Config;
        }

        private bool CanMoveUp()
        {
            // Disabled when the selected sensor is already first.
            return SelectedSensor != null && Sensors.IndexOf(SelectedSensor) != 0;
        }

        public ICommand MoveDownCommand => _moveDownCommand ?? (_moveDownCommand = new RelayCommand(
            _ => MoveDown(),
            _ => CanMoveDown()));

        private void MoveDown()
        {
            if (!CanMoveDown()) { return; }
            var index = Sensors.IndexOf(SelectedSensor);
            if (index >= Sensors.Count - 1) { return; } // Already at end.
            // Mirrors MoveUp: the view model moves one place down and the two config entries are
            // swapped to match.
            Sensors.Move(index, index + 1);
            Config.Sensors[index] = Config.Sensors[index + 1];
            Config.Sensors[index + 1] = SelectedSensor.Config;
        }

        private bool CanMoveDown()
        {
            // Comparing with the last view model disables moving down from the end.
            return SelectedSensor != null && Sensors.Last() != SelectedSensor;
        }
    }
}
