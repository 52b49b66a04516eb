/*
 * Drop target that takes field definitions out of their source list and puts them into this
 * collection. DragOver accepts data when its common base class fits the element type of one of the
 * target's IEnumerable<T> interfaces. A target with no such interface is accepted only if it is an
 * IList. Drop removes each dragged item from the list it came from, then inserts the items at the
 * drop position in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using ElleVo.Common.DragDrop;
using ElleVo.Common.DragDrop.Utilities;
using ElleVo.Common.ViewModels;

namespace ElleVo.IO.ConfigurableInput.ViewModels
{
    public class TrashCollection : ObservableCollection<FieldDefinitionViewModel>, IDropTarget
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
            int insertIndex = dropInfo.InsertIndex;
            IList targetList = GetList(dropInfo.TargetCollection);

            IEnumerable data = ExtractData(dropInfo.Data);
            IList deleteList = GetList(dropInfo.DragInfo.SourceCollection);
            // Nothing happens unless both the source and the target resolve to lists.
            if (deleteList != null && targetList != null)
            {
                foreach (object o in data)
                {
                    // Items found in the source are removed from it, so a drop here moves them
                    // rather than copying them.
                    var index = deleteList.IndexOf(o);
                    if (index != -1)
                    {
                        deleteList.RemoveAt(index);
                    }
                }

                foreach (object o in data)
                {
                    targetList.Insert(insertIndex++, o);
                }
            }
        }

        protected static bool CanAcceptData(IDropInfo dropInfo)
        {
            return TestCompatibleTypes(dropInfo.TargetCollection, dropInfo.Data) ? true : false;
        }

        protected static IEnumerable ExtractData(object data)
        {
            return (((data is IEnumerable) && !(data is string)) ? (IEnumerable)data : Enumerable.Repeat(data, 1));
        }

        protected static IList GetList(IEnumerable enumerable)
        {
            ICollectionView view = enumerable as ICollectionView;
            return ((view != null) ? (view.SourceCollection as IList) : (enumerable as IList));
        }

        protected static bool TestCompatibleTypes(IEnumerable target, object data)
        {
            TypeFilter filter = (Type t, object o) => t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            // Collects T from every IEnumerable<T> that the target's runtime type implements. For
            // this collection that includes FieldDefinitionViewModel.
            var argTypes = from i in target.GetType().FindInterfaces(filter, null)
                           let args = i.GetGenericArguments()
                           select args.Single();

            if (argTypes.Count() > 0)
            {
                // Example: a single dragged FieldDefinitionViewModel has that class as its common
                // base and is accepted. A dragged string has base String and is rejected.
                Type dataType = TypeUtilities.GetCommonBaseClass(ExtractData(data));
                return argTypes.Any(t => t.IsAssignableFrom(dataType));
            }
            return target is IList;
        }
    }
}
