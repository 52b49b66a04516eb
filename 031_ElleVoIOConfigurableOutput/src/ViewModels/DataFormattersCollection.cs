/*
 * Holds the ordered fields of an output string and accepts drag-and-drop into that list. A drop
 * either reorders fields already in the list or turns dragged data-source items into new field
 * view models. Observable properties go through DataFormatterFactory, and custom-string and
 * current-time markers become new formatters. CanAcceptData decides during DragOver whether the
 * highlight and copy effect are shown. Drop then removes moved items from their source before
 * inserting them at the drop index.
 */
using ElleVo.Common.DragDrop;
using ElleVo.IO.ConfigurableOutput.Models;
using ElleVo.NavViewCore.Observations.ViewModels;

using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class DataFormattersCollection : System.Collections.ObjectModel.ObservableCollection<DataFormatterViewModel>, IDropTarget
    {
        public DataFormattersCollection() : base()
        {
        }
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            if (CanAcceptData(dropInfo))
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                dropInfo.Effects = DragDropEffects.Copy;
            }
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {

            var index = dropInfo.InsertIndex;
            var destinationList = GetList(dropInfo.TargetCollection);
            var data = ExtractData(dropInfo.Data);
            // Only a drag within the same visual control is treated as a move; items from
            // elsewhere are inserted without being removed from their source.
            if (dropInfo.DragInfo.VisualSource == dropInfo.VisualTarget)
            {
                var sourceList = GetList(dropInfo.DragInfo.SourceCollection);
                foreach (var o in data)
                {
                    var itemIndex = sourceList.IndexOf(o);
                    if (itemIndex != -1)
                    {
                        if (!sourceList.IsReadOnly)
                        {
                            sourceList.RemoveAt(itemIndex);

                            // When using CollectionViews the TargetCollection(CollectionView) will notify the 
                            // SourceCollection(ObservableCollection) of changes to the backing list. 
                            // This will cuase the ObservableCollection to realize the item has 
                            // already been removed and it will not send a notification. 
                            // Because of this the index needs to be adjusted.
                            if (sourceList == destinationList && itemIndex < index)
                            {
                                // Example: in the list A,B,C, A is dropped at insert index 2. A is
                                // removed from 0, leaving B,C, and since 0 < 2 the index becomes
                                // 1, giving B,A,C.
                                index--;
                            }
                        }
                    }
                }
            }
            foreach (var o in data)
            {
                // Anything that is not an observable property or one of the two marker types comes
                // back unchanged, so a field moved within the list is reinserted as the same
                // instance.
                var obj = GetObjectToInsert(o);
                // A property the factory rejects has no field model and is not inserted.
                if (ReferenceEquals(obj, o) && o is IObservableProperty)
                {
                    continue;
                }
                destinationList.Insert(index++, obj);
            }
        }
        protected static bool CanAcceptData(IDropInfo dropInfo)
        {
            // Within one collection the drop is allowed whenever that collection resolves to a
            // list; from outside, the dragged object must be an observable property or a data
            // provider.
            if (dropInfo.DragInfo.SourceCollection == dropInfo.TargetCollection)
            {
                return GetList(dropInfo.TargetCollection) != null;
            }
            else if (dropInfo.Data is IObservableProperty || dropInfo.Data is IDataProvider)
            {
                return true;
            }
            return false;
        }
        internal static object GetObjectToInsert(object obj)
        {
            if (obj is IObservableProperty observableProperty)
            {
                var f = DataFormatterFactory.Create(observableProperty);
                if (f != null)
                {
                    return DataFormatterViewModel.Create(f);
                }
            }
            else if (obj is CustomString customString)
            {
                // A new CustomString is built rather than reusing the dragged one, so each drop
                // adds a separate field.
                return new StringFormatterViewModel(new StringFormatter(new CustomString()));
            }
            else if (obj is CurrentDateTime currentDateTime)
            {
                return new DateTimeFormatterViewModel(new DateTimeFormatter(new CurrentDateTime()));
            }
            return obj;
        }
        /// <summary>
        /// Returns the list behind a collection view, or the object itself as a list, or null when
        /// neither applies.
        /// </summary>
        protected static IList GetList(IEnumerable enumerable)
        {
            if (enumerable is ICollectionView cv)
            {
                return cv.SourceCollection as IList;
            }
            else
            {
                return enumerable as IList;
            }
        }
        
        protected static IEnumerable ExtractData(object data)
        {
            // A string is itself an enumerable of chars, so it is excluded to keep it as one
            // dropped item.
            if (data is IEnumerable && !(data is string))
            {
                return (IEnumerable)data;
            }
            else
            {
                return Enumerable.Repeat(data, 1);
            }
        }
        /// <summary>
        /// Turns drag data into field view models: a single one is wrapped in an array, a typed
        /// sequence passes through, and anything else gives an empty sequence.
        /// </summary>
        private static IEnumerable<DataFormatterViewModel> GetDataFormatters(object data)
        {
            if (data is DataFormatterViewModel shell)
            {
                return new DataFormatterViewModel[] { shell };
            }
            else if (data is IEnumerable<DataFormatterViewModel> shells)
            {
                return shells;
            }
            else
            {
                return Enumerable.Empty<DataFormatterViewModel>();
            }
        }
    }
}
