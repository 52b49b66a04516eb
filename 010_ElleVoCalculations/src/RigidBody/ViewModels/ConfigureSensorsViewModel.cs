/*
 * Provides the generic list editor behind each sensor-based calculation, where T is the sensor
 * config, TU the observation type and TV the per-sensor view model. The constructor wraps the
 * config list in a SyncViewModelCollection that makes a TV per config through the view-model
 * factory. Add, Remove, MoveUp and MoveDown change that collection and keep SelectedSensor in
 * step. All four commands require supervisor rights, and the three that act on the selection are
 * re-queried whenever the selection changes.
 */
using System.Threading.Tasks;
using System;
using System.Collections.ObjectModel;
using Caliburn.Micro;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels;

public class ConfigureSensorsViewModel<T, TU, TV> : Screen
    where T : SensorConfig where TU : Observation where TV : ConfigureSensorViewModel<T, TU>
{
    /// <summary>
    /// This is the same instance given to every sensor view model in the list, and RemoveAsync adds
    /// freed data sources back into it.
    /// </summary>
    private readonly ObservableCollection<DataSource<TU>> _availableDataSources;
    private readonly Func<T> _configFactory;
    private readonly Func<T, ObservableCollection<DataSource<TU>>, TV> _viewModelFactory;
    private TV _selectedSensor;

    public static ConfigureSensorsViewModel<T, TU, TV> Create(
        System.Collections.Generic.List<T> configs,
        string dataSourceDisplayName,
        Func<T> configFactory,
        Func<T, ObservableCollection<DataSource<TU>>, TV> viewModelFactory
    )
    {
        ObservableCollection<DataSource<TU>> availableDataSources =
            RealTimeObservationService.Instance.AllDataSourcesOfType<TU>().AsObservableCollection();

        return new ConfigureSensorsViewModel<T, TU, TV>(
            configs,
            dataSourceDisplayName,
            availableDataSources,
            configFactory,
            viewModelFactory
        );
    }

    protected ConfigureSensorsViewModel(
        System.Collections.Generic.List<T> configs,
        string dataSourceDisplayName,
        ObservableCollection<DataSource<TU>> availableDataSources,
        Func<T> configFactory,
        Func<T, ObservableCollection<DataSource<TU>>, TV> viewModelFactory
    )
    {
        DisplayName = dataSourceDisplayName;
        _configFactory = configFactory;
        _viewModelFactory = viewModelFactory;
        _availableDataSources = availableDataSources;
        // Each existing config gets a view model from the factory, and the second lambda maps a
        // view model back to its config.
        Sensors = new SyncViewModelCollection<TV, T>(configs, config => _viewModelFactory(config, availableDataSources), viewModel => viewModel.Config);
    }

    public SyncViewModelCollection<TV, T> Sensors { get; }

    public TV SelectedSensor
    {
        get => _selectedSensor;
        // The equality check stops repeat notifications. On a real change, the three
        // selection-dependent commands are told to re-query, which also creates them on first use.
        set
        {
            if (_selectedSensor == value)
                return;
            _selectedSensor = value;
            NotifyOfPropertyChange();
            RemoveCommand.RaiseCanExecuteChanged();
            MoveUpCommand.RaiseCanExecuteChanged();
            MoveDownCommand.RaiseCanExecuteChanged();
        }
    }

    private AsyncDelegateCommand _addCommand;
    /// <summary>
    /// Each command is created on first read and then reused, so bindings and
    /// RaiseCanExecuteChanged calls act on the same instance.
    /// </summary>
    public AsyncDelegateCommand AddCommand =>
        _addCommand ?? (_addCommand = new AsyncDelegateCommand(AddAsync, CanAdd));

    public Task AddAsync()
    {
        T config = _configFactory();
        TV viewModel = _viewModelFactory(config, _availableDataSources);
        Sensors.Add(viewModel);
        // The new sensor is selected at once so it can be edited. The work is synchronous; the
        // Task only fits AsyncDelegateCommand.
        SelectedSensor = viewModel;
        return Task.CompletedTask;
    }

    public bool CanAdd()
    {
        return Common.Security.IsSupervisor;
    }

    private AsyncDelegateCommand _removeCommand;
    public AsyncDelegateCommand RemoveCommand =>
        _removeCommand ?? (_removeCommand = new AsyncDelegateCommand(RemoveAsync, CanRemove));

    public Task RemoveAsync()
    {
        if (SelectedSensor == null)
        {
            return Task.CompletedTask;
        }

        // A data source the sensor was using goes back into the shared list, unless it is null or
        // the None placeholder; the cast narrows it to DataSource<TU>.
        if (SelectedSensor.DataSource != null && SelectedSensor.DataSource != DataSource<TU>.None)
        {
            _availableDataSources.Add((DataSource<TU>)SelectedSensor.DataSource);
        }

        int index = Sensors.IndexOf(SelectedSensor);
        Sensors.RemoveAt(index);
        // Selection moves to the item above the removed one. Removing B (index 1) from A, B, C
        // leaves A, C and selects A. Removing A (index 0) gives -1, so nothing is selected even
        // though B and C remain. Removing the only sensor also ends at -1.
        index = (index - 1).Clamp(-1, Sensors.Count - 1);
        if (index != -1)
        {
            SelectedSensor = Sensors[index];
        }
        else
        {
            SelectedSensor = null;
        }
        return Task.CompletedTask;
    }

    public bool CanRemove()
    {
        return Common.Security.IsSupervisor && SelectedSensor != null;
    }


    private AsyncDelegateCommand _moveUpCommand;
    public AsyncDelegateCommand MoveUpCommand =>
        _moveUpCommand ?? (_moveUpCommand = new AsyncDelegateCommand(MoveUpAsync, CanMoveUp));

    public Task MoveUpAsync()
    {
        // Checking again here means a direct call cannot move the first item or run without a
        // selection.
        if (!CanMoveUp())
        {
            return Task.CompletedTask;
        }

        int index = Sensors.IndexOf(SelectedSensor);
        // With A, B, C and C selected, index 2 moves to 1, giving A, C, B. The selection stays on
        // C, so only the command states need refreshing.
        Sensors.Move(index, index - 1);
        MoveUpCommand.RaiseCanExecuteChanged();
        MoveDownCommand.RaiseCanExecuteChanged();
        return Task.CompletedTask;
    }

    public bool CanMoveUp()
    {
        return Common.Security.IsSupervisor && SelectedSensor != null && Sensors.IndexOf(SelectedSensor) > 0;
    }

    private AsyncDelegateCommand _moveDownCommand;
    public AsyncDelegateCommand MoveDownCommand =>
        _moveDownCommand ?? (_moveDownCommand = new AsyncDelegateCommand(MoveDownAsync, CanMoveDown));


    public Task MoveDownAsync()
    {
        if (!CanMoveDown())
        {
            return Task.CompletedTask;
        }

        int index = Sensors.IndexOf(SelectedSensor);
        Sensors.Move(index, index + 1);
        MoveUpCommand.RaiseCanExecuteChanged();
        MoveDownCommand.RaiseCanExecuteChanged();
        return Task.CompletedTask;
    }

    public bool CanMoveDown()
    {
        // True only when the selection is not already the last item; with a single sensor, index 0
        // equals Count - 1, so it is false.
        return Common.Security.IsSupervisor && SelectedSensor != null &&
            Sensors != null && Sensors.IndexOf(SelectedSensor) < Sensors.Count - 1;
    }
}
