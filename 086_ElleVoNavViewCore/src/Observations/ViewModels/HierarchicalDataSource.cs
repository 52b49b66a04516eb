using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore.Observations.ViewModels;

/// <summary>
/// A data source and its subtree as they are when this is built, for pickers of a data source
/// property: each node offers the observation of its source as an <see cref="IObservableDataSource"/>.
/// </summary>
public class HierarchicalDataSource
{
    public HierarchicalDataSource(DataSource dataSource)
    {
        DataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
        Children = dataSource.Children.Select(child => new HierarchicalDataSource(child)).ToList();

        var observableDataSources = new List<IObservableDataSource>();
        var observationType = dataSource.ObservationType;
        if (observationType != null && typeof(Observation).IsAssignableFrom(observationType))
        {
            // Only a DataSource<T> carries an observation type, and an ObservationObserver<T> takes it.
            var observerType = typeof(ObservationObserver<>).MakeGenericType(observationType);
            observableDataSources.Add((IObservableDataSource)Activator.CreateInstance(observerType, dataSource));
        }

        ObservableDataSources = observableDataSources;
    }

    public DataSource DataSource { get; }

    public Guid Id => DataSource.Id;

    public string Name => DataSource.Name;

    public string FullName => DataSource.FullName;

    public IReadOnlyList<HierarchicalDataSource> Children { get; }

    /// <summary>
    /// Empty for a node that only groups others.
    /// </summary>
    public IReadOnlyList<IObservableDataSource> ObservableDataSources { get; }

    public override string ToString()
    {
        return Name;
    }
}
