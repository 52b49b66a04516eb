/*
 * Acts as a drop target that takes field view models dragged out of another list, removing each
 * from its source collection and adding it here. DragOver accepts a drop only when the dragged
 * items' common base type fits the element type of the target collection, as checked by
 * TestCompatibleTypes.
 */
using ElleVo.Common.DragDrop;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class TrashCollection : System.Collections.ObjectModel.ObservableCollection<DataFormatterViewModel>, IDropTarget
    {
        public void DragOver(IDropInfo dropInfo)
        {
            if (CanAcceptData(dropInfo))
            {
                dropInfo.Effects = DragDropEffects.Copy;
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            var index = dropInfo.InsertIndex;
            var destinationList = GetList(dropInfo.TargetCollection);
            var data = ExtractData(dropInfo.Data);
            var sourceList = GetList(dropInfo.DragInfo.SourceCollection);
            foreach (var o in data)
            {
                // Every dragged item found in the source list is removed. The index is lowered
                // only when source and target are the same list and the item sat before the insert
                // point.
                var itemIndex = sourceList.IndexOf(o);
                if (itemIndex != -1)
                {
                    sourceList.RemoveAt(itemIndex);
                    if (ReferenceEquals(sourceList, destinationList) && itemIndex < index)
                    {
                        --index;
                    }
                }
            }
            foreach (var o in data)
            {
                // Items are inserted unchanged, in drag order, starting at the adjusted index.
                destinationList.Insert(index++, o);
            }
        }

        protected static bool CanAcceptData(IDropInfo dropInfo)
        {
            if (TestCompatibleTypes(dropInfo.TargetCollection, dropInfo.Data))
            {
                return true;
            }
            return false;
        }
        protected static IEnumerable ExtractData(object data)
        {
            if (data is IEnumerable && !(data is string))
            {
                return (IEnumerable)data;
            }
            else
            {
                return Enumerable.Repeat(data, 1);
            }
        }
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
        protected static bool TestCompatibleTypes(IEnumerable target, object data)
        {
            // Collects T for each IEnumerable<T> that the target's runtime type implements; for
            // this collection that includes DataFormatterViewModel.
            Type[] interfaceTypes = target.GetType().FindInterfaces(
                (t, o) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>), null)
                .Select(i => i.GetGenericArguments().Single()).ToArray();

            if (interfaceTypes.Any())
            {
                // Data is compatible when the shared base type of all dragged items is assignable
                // to one of those element types. A target with no generic IEnumerable falls back
                // to being any IList.
                Type dataType = ElleVo.Common.DragDrop.Utilities.TypeUtilities.GetCommonBaseClass(ExtractData(data));
                return interfaceTypes.Any(t => t.IsAssignableFrom(dataType));
            }

            return target is IList;
        }
    }
}
