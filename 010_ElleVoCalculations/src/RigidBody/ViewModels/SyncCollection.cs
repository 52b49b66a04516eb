using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace ElleVo.Calculations.RigidBody.ViewModels;

/// <summary>
/// Mirrors a reference collection. It copies the contents once, then replays each change event.
/// </summary>
public sealed class SyncCollection<T> : ObservableCollection<T>
{
    private readonly ObservableCollection<T> _referenceCollection;

    public SyncCollection(ObservableCollection<T> referenceCollection)
    {
        _referenceCollection =
            referenceCollection ?? throw new ArgumentNullException(nameof(referenceCollection));
        foreach (T item in referenceCollection)
        {
            Add(item);
        }
        _referenceCollection.CollectionChanged += ReferenceCollection_CollectionChanged;
    }

    private void ReferenceCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                for(int i = 0; i < e.NewItems.Count; i++)
                {
                    // Inserts at NewStartingIndex + i so that positions stay aligned with the
                    // reference.
                    Insert(i+e.NewStartingIndex, (T)e.NewItems[i]);
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                foreach (T item in e.OldItems.OfType<T>())
                {
                    // Removes by value. With duplicates, the first equal item goes, which may sit
                    // at a different position.
                    Remove(item);
                }
                break;
            case NotifyCollectionChangedAction.Replace:
                throw new NotImplementedException();
            case NotifyCollectionChangedAction.Move:
                //these are swapping back and forth so when you move up 1 more it results in a swap both ways
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    // Both items are read before either is written. For a one-step move, a swap
                    // gives the same order: A,B,C moving index 2 to 1 gives A,C,B.
                    int newIndex = e.NewStartingIndex + i;
                    int oldIndex = e.OldStartingIndex + i;

                    // Get the items to move
                    T newItem = this[e.OldStartingIndex + i];
                    T oldItem = this[e.NewStartingIndex + i];

                    this[newIndex] = newItem;
                    this[oldIndex] = oldItem;
                }
                break;
            case NotifyCollectionChangedAction.Reset:
                // Reset carries no items, so the mirror is rebuilt from the reference in full.
                Clear();
                foreach (T item in _referenceCollection)
                {
                    Add(item);
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
