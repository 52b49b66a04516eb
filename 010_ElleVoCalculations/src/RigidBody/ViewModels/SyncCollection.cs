/*
 * Mirrors a reference ObservableCollection by copying its items once and then replaying each Add,
 * Remove, Move and Reset the reference reports. Changes made to this collection directly are not
 * passed back to the reference.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace ElleVo.Calculations.RigidBody.ViewModels;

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
        // Subscribing after the copy keeps the initial items from being added twice.
        _referenceCollection.CollectionChanged += ReferenceCollection_CollectionChanged;
    }

    private void ReferenceCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                for(int i = 0; i < e.NewItems.Count; i++)
                {
                    // Items land at the reference's own positions; when X is added at index 2 of
                    // A, B, C, X is inserted at index 2 here too.
                    Insert(i+e.NewStartingIndex, (T)e.NewItems[i]);
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                // Removal is by value, so with duplicate items ObservableCollection.Remove takes
                // the first equal one, whatever position the reference dropped.
                foreach (T item in e.OldItems.OfType<T>())
                {
                    Remove(item);
                }
                break;
            case NotifyCollectionChangedAction.Replace:
                throw new NotImplementedException();
            case NotifyCollectionChangedAction.Move:
                //items are shifted, not swapped, so moves of any distance keep the reference order
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    // The item is taken out of its old slot and inserted at the new one; the
                    // items in between shift by one, as in the reference.
                    int newIndex = e.NewStartingIndex + i;
                    int oldIndex = e.OldStartingIndex + i;

                    // Moving index 0 to 2 turns A, B, C, D into B, C, A, D in both collections.
                    Move(oldIndex, newIndex);
                }
                break;
            case NotifyCollectionChangedAction.Reset:
                // A reset carries no item list, so the whole content is rebuilt from the
                // reference.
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
