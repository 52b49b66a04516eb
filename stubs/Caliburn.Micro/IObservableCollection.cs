// Stand-in for Caliburn.Micro 3.x: IObservableCollection<T>, a list that notifies of changes.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Caliburn.Micro
{
    /// <summary>Represents a collection that is observable.</summary>
    public interface IObservableCollection<T> : IList<T>, INotifyPropertyChangedEx, INotifyCollectionChanged
    {
        /// <summary>Adds the range.</summary>
        void AddRange(IEnumerable<T> items);

        /// <summary>Removes the range.</summary>
        void RemoveRange(IEnumerable<T> items);
    }
}
