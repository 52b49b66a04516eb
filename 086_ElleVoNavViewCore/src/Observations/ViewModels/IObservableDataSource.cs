/*
 * A data source object holding its current Item and property observers, with Subscribe and
 * Unsubscribe calls.
 */
using System.Collections.Generic;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    public interface IObservableDataSource : IDataSourceObject 
    {
        IList<IObservableProperty> PropertyObservers { get; }
        object Item { get; }

        void Subscribe();
        void Unsubscribe();
    }
}
