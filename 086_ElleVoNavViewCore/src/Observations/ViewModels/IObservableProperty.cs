/*
 * A property observer with its item, current Value, an age-limited GetValue(maxAge), its
 * observable parent and subscription calls.
 */
using System;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    public interface IObservableProperty : IDataSourceProperty
    {
        object Item { get; }
        object Value { get; }
        object GetValue(TimeSpan maxAge);
        IObservableDataSource ObservableParent { get; }

        void Subscribe();
        void Unsubscribe();
    }
}
