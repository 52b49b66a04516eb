using System;
using System.Collections.Generic;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.NavViewCore.Observations.ViewModels;

/// <summary>
/// Status page of a data source: the source and its children as a tree, and the latest
/// observation of the item selected in the tree, refreshed on the UI timer while the page is
/// selected.
/// </summary>
public class DataSourceViewModel : RealTimeUIViewModelBase
{
    private readonly object padlock = new object();
    private DataSource selectedItem;
    private ObservationTrigger observationTrigger;
    private Observation pendingObservation;
    private ObservationViewModel observationViewModel;

    public DataSourceViewModel(DataSource dataSource)
    {
        DataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
        displayName = dataSource.Name;
    }

    public DataSource DataSource { get; }

    /// <summary>
    /// The roots of the tree: the data source itself.
    /// </summary>
    public IEnumerable<DataSource> DataSourceTree => new[] { DataSource };

    /// <summary>
    /// The source picked in the tree. Picking another one drops the shown observation and listens
    /// to the new source instead; a source without an observation type shows nothing.
    /// </summary>
    public DataSource SelectedItem
    {
        get => selectedItem;
        set
        {
            if (ReferenceEquals(selectedItem, value))
            {
                return;
            }

            DetachSelectedItem();
            selectedItem = value;
            AttachSelectedItem();
            ObservationViewModel = null;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// View model of the latest observation of the selected source; null until one arrives.
    /// </summary>
    public ObservationViewModel ObservationViewModel
    {
        get => observationViewModel;
        private set
        {
            if (!ReferenceEquals(observationViewModel, value))
            {
                observationViewModel = value;
                RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// Shows the observation that arrived last since the previous tick; runs on the UI thread.
    /// </summary>
    protected override void UpdateData()
    {
        Observation observation;
        lock (padlock)
        {
            observation = pendingObservation;
            pendingObservation = null;
        }

        if (observation == null)
        {
            return;
        }

        if (ObservationViewModel == null)
        {
            ObservationViewModel = observation.GetViewModel();
        }
        else
        {
            ObservationViewModel.Update(observation);
        }
    }

    protected virtual void AttachSelectedItem()
    {
        lock (padlock)
        {
            pendingObservation = null;
        }

        if (selectedItem?.ObservationType == null)
        {
            return;
        }

        observationTrigger = ObservationTrigger.MakeForGeneric(selectedItem);
        if (observationTrigger != null)
        {
            observationTrigger.ObservationReceived += OnObservationReceived;
        }
    }

    protected virtual void DetachSelectedItem()
    {
        if (observationTrigger != null)
        {
            observationTrigger.ObservationReceived -= OnObservationReceived;
            observationTrigger.Dispose();
            observationTrigger = null;
        }
    }

    /// <summary>
    /// Runs on the publishing thread; only the latest observation is kept for the next tick.
    /// </summary>
    private void OnObservationReceived(object sender, ObservationEventArgs<Observation> e)
    {
        lock (padlock)
        {
            pendingObservation = e.Observation;
        }
    }

    protected override void OnDispose()
    {
        DetachSelectedItem();
        base.OnDispose();
    }
}
