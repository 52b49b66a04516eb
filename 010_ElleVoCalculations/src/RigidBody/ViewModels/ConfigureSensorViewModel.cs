/*
 * Generic Caliburn.Micro screen for editing a SensorConfig: its data source, lever arm, rotation
 * and sigmas, latency, max age, buffer size and usage flag. It works with two collections. One is
 * the shared list of available sources passed in, from which the currently selected source is
 * removed. The other is its own AvailableDataSources copy, which keeps the selection and follows
 * the shared list through CollectionChanged. Property setters write straight into Config and raise
 * change notifications, including for the lever arm and rotation display strings derived from
 * those values.
 */
namespace ElleVo.Calculations.RigidBody.ViewModels;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Caliburn.Micro;
using Common.Units;
using MathEx;
using Models;
using NavViewCore.Observations;

public class ConfigureSensorViewModel<T, TU> : Screen
    where T : SensorConfig
    where TU : Observation
{
    /// <summary>
    /// The shared list passed in; this view model removes its selected source from it and adds a
    /// deselected one back.
    /// </summary>
    private readonly ObservableCollection<DataSource<TU>> _availableDataSources;
    private DataSource _dataSource;

    /// <summary>
    /// The local copy is made before subscribing and before the selection is removed. The removal
    /// then raises a Remove event, and the handler leaves the selected item in the local copy
    /// because its Id matches.
    /// </summary>
    public ConfigureSensorViewModel(T config, ObservableCollection<DataSource<TU>> availableDataSources)
    {
        Config = config;
        _availableDataSources = availableDataSources;

        AvailableDataSources =
            new ObservableCollection<DataSource<TU>>(availableDataSources);
        availableDataSources.CollectionChanged += AvailableDataSourcesOnCollectionChanged;

        RotationOptions = new ObservableCollection<Tuple<RotationSequence, string, string>>(
            Models.Rotation.RotationSequenceOptions);

        // Looks up the saved DataSourceId among the shared sources; when nothing matches, the
        // selection starts as DataSource<TU>.None.
        _dataSource = _availableDataSources.FirstOrDefault(i => i.Id == Config.DataSourceId) ??
                      DataSource<TU>.None;
        if (_dataSource != DataSource<TU>.None)
        {
            _availableDataSources.Remove(_dataSource as DataSource<TU>);
        }
    }

    /// <summary>
    /// Mirrors changes of the shared list into the local copy; actions other than Add and Remove
    /// are ignored.
    /// </summary>
    private void AvailableDataSourcesOnCollectionChanged(object sender,
        NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // Inserts the new items at the starting index reported by the shared list, offset
                // by their position in the batch.
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    AvailableDataSources.Insert(i + e.NewStartingIndex,
                        (DataSource<TU>)e.NewItems[i]);
                }

                break;
            case NotifyCollectionChangedAction.Remove:
                foreach (DataSource<TU> item in e.OldItems.OfType<DataSource<TU>>())
                {
                    // Removals of the current selection and of items with an empty Id are not
                    // mirrored, so both stay selectable in the local copy.
                    if (item.Id != _dataSource.Id &&
                        item.Id != Guid.Empty)
                    {
                        AvailableDataSources.Remove(item);
                    }
                }

                break;
        }
    }

    public T Config { get; protected set; }
    public ObservableCollection<DataSource<TU>> AvailableDataSources { get; }
    public DataSource DataSource
    {
        get => _dataSource;
        // The order matters. The old selection is returned to the shared list, and that Add event
        // re-inserts it into the local copy. _dataSource is updated before the new one is removed
        // from the shared list, so the Remove handler sees a matching Id and keeps it in the local
        // copy.
        set
        {
            if (_dataSource == value)
            {
                return;
            }

            if (_dataSource != DataSource<TU>.None)
            {
                AvailableDataSources.Remove(_dataSource as DataSource<TU>);
                _availableDataSources.Add(_dataSource as DataSource<TU>);
            }

            _dataSource = value;
            // A null selection is saved as Guid.Empty.
            Config.DataSourceId = _dataSource?.Id ?? Guid.Empty;

            if (_dataSource != DataSource<TU>.None)
            {
                _availableDataSources.Remove(_dataSource as DataSource<TU>);
            }

            NotifyOfPropertyChange();
            // The display name is derived from the selection, so it is refreshed with it.
            NotifyOfPropertyChange(nameof(DataSourceDisplayName));
        }
    }
    public string DataSourceDisplayName => _dataSource?.FullName ?? string.Empty;
    /// <summary>
    /// This and the other lever-arm setters ignore equal values. Otherwise they write into
    /// Config.LeverArm and also notify LeverArmDisplayString, because that string is read from the
    /// same config.
    /// </summary>
    public Length Dx
    {
        get => Config.LeverArm.X;
        set
        {
            if (Config.LeverArm.X == value)
            {
                return;
            }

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
            if (Config.LeverArm.Y == value)
            {
                return;
            }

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
            if (Config.LeverArm.Z == value)
            {
                return;
            }

            Config.LeverArm.Z = value;
            NotifyOfPropertyChange();
            NotifyOfPropertyChange(nameof(LeverArmDisplayString));
        }
    }
    public Length DxSigma
    {
        get => Config.LeverArm.XSigma;
        set
        {
            if (Config.LeverArm.XSigma == value)
            {
                return;
            }

            Config.LeverArm.XSigma = value;
            NotifyOfPropertyChange();
            NotifyOfPropertyChange(nameof(LeverArmDisplayString));
        }
    }
    public Length DySigma
    {
        get => Config.LeverArm.YSigma;
        set
        {
            if (Config.LeverArm.YSigma == value)
            {
                return;
            }

            Config.LeverArm.YSigma = value;
            NotifyOfPropertyChange();
            NotifyOfPropertyChange(nameof(LeverArmDisplayString));
        }
    }
    public Length DzSigma
    {
        get => Config.LeverArm.ZSigma;
        set
        {
            if (Config.LeverArm.ZSigma == value)
            {
                return;
            }

            Config.LeverArm.ZSigma = value;
            NotifyOfPropertyChange();
            NotifyOfPropertyChange(nameof(LeverArmDisplayString));
        }
    }
    public string LeverArmDisplayString => Config.LeverArm.DisplayString;
    /// <summary>
    /// The rotation setters follow the lever-arm pattern and refresh RotationDisplayString.
    /// </summary>
    public Angle Rx
    {
        get => Config.Rotation.X;
        set
        {
            if (Config.Rotation.X == value)
            {
                return;
            }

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
            if (Config.Rotation.Y == value)
            {
                return;
            }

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
            if (Config.Rotation.Z == value)
            {
                return;
            }

            Config.Rotation.Z = value;
            NotifyOfPropertyChange();
            NotifyOfPropertyChange(nameof(RotationDisplayString));
        }
    }
    public Angle RxSigma
    {
        get => Config.Rotation.XSigma;
        set
        {
            if (Config.Rotation.XSigma == value)
            {
                return;
            }

            Config.Rotation.XSigma = value;
            NotifyOfPropertyChange();
            NotifyOfPropertyChange(nameof(RotationDisplayString));
        }
    }
    public Angle RySigma
    {
        get => Config.Rotation.YSigma;
        set
        {
            if (Config.Rotation.YSigma == value)
            {
                return;
            }

            Config.Rotation.YSigma = value;
            NotifyOfPropertyChange();
            NotifyOfPropertyChange(nameof(RotationDisplayString));
        }
    }
    public Angle RzSigma
    {
        get => Config.Rotation.ZSigma;
        set
        {
            if (Config.Rotation.ZSigma == value)
            {
                return;
            }

            Config.Rotation.ZSigma = value;
            NotifyOfPropertyChange();
            NotifyOfPropertyChange(nameof(RotationDisplayString));
        }
    }
    /// <summary>
    /// Copied from Models.Rotation.RotationSequenceOptions; each entry pairs a RotationSequence
    /// with two strings.
    /// </summary>
    public ObservableCollection<Tuple<RotationSequence, string, string>> RotationOptions
    {
        get;
    }
    /// <summary>
    /// Unlike the other rotation members, this writes without an equality check or any
    /// notification, so RotationDisplayString is not refreshed by it.
    /// </summary>
    public RotationSequence RotationSequence
    {
        get => Config.Rotation.RotationSequence;
        set => Config.Rotation.RotationSequence = value;
    }
    public string RotationDisplayString => Config.Rotation.DisplayString;
    /// <summary>
    /// Latency, MaxAge, BufferSize and IsUsed have no derived display string, so each raises only
    /// its own notification.
    /// </summary>
    public TimeSpan Latency
    {
        get => Config.Latency;
        set
        {
            if (Config.Latency == value)
            {
                return;
            }

            Config.Latency = value;
            NotifyOfPropertyChange();
        }
    }

    public TimeSpan MaxAge
    {
        get => Config.MaxAge;
        set
        {
            if (Config.MaxAge == value)
            {
                return;
            }

            Config.MaxAge = value;
            NotifyOfPropertyChange();
        }
    }

    public int BufferSize
    {
        get => Config.BufferSize;
        set
        {
            if (Config.BufferSize == value)
            {
                return;
            }

            Config.BufferSize = value;
            NotifyOfPropertyChange();
        }
    }

    public bool IsUsed
    {
        get => Config.IsUsed;
        set
        {
            if (Config.IsUsed == value)
            {
                return;
            }

            Config.IsUsed = value;
            NotifyOfPropertyChange();
        }
    }
}
