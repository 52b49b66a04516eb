/*
 * Acts as a drag-and-drop target for a list of field definitions. DragOver asks CanAcceptData and,
 * when the data is accepted, highlights the target and offers a copy effect. Drop then either
 * reorders items that come from the same visual control or inserts the dragged items as new
 * entries. Within one collection any reorder is accepted. From elsewhere, only a single field
 * definition whose FieldType is not yet in the target is admitted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ElleVo.Common.DragDrop;
using ElleVo.Common.DragDrop.Utilities;
using ElleVo.Common.ViewModels;

namespace ElleVo.IO.ConfigurableInput.ViewModels 
{
    public class FieldDefinitionsCollection : ObservableCollection<FieldDefinitionViewModel>, IDropTarget
    {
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
            int insertIndex = dropInfo.InsertIndex;
            IList targetList = GetList(dropInfo.TargetCollection);

            IEnumerable data = ExtractData(dropInfo.Data);
            // When the drag starts and ends on the same control, the items are first removed from
            // the source, so the insert below becomes a move.
            if ((dropInfo.DragInfo.VisualSource == dropInfo.VisualTarget))
            {
                IList sourceList = GetList(dropInfo.DragInfo.SourceCollection);
                foreach (object obj2 in data)
                {
                    int index = sourceList.IndexOf(obj2);
                    if (((index != -1) && !sourceList.IsReadOnly))
                    {
                        sourceList.RemoveAt(index);
                        // Removing an item ahead of the insert point shifts later positions down
                        // by one. Example: in [A,B,C,D], dragging A to insert index 3 removes A,
                        // leaving [B,C,D] and index 2, so A lands before D as [B,C,A,D].
                        if (((sourceList == targetList) && (index < insertIndex)))
                        {
                            insertIndex--;
                        }
                    }
                }
            }

            foreach (object obj3 in data)
            {
                object itemToInsert = GetObjectToInsert(obj3);
                // The index advances after each insert, so several dragged items keep their order.
                targetList.Insert(insertIndex++, itemToInsert);
            }
        }

        protected static bool CanAcceptData(IDropInfo dropInfo)
        {
            // Dragging within the same collection is a reorder, so the FieldType duplicate check
            // below is skipped.
            if ((dropInfo.DragInfo.SourceCollection == dropInfo.TargetCollection))
            {
                return (GetList(dropInfo.TargetCollection) != null);
            }

            // limit the items to field definitions only
            if (dropInfo.DragInfo.SourceCollection is System.Windows.Controls.ItemCollection)
                return false;

            if (dropInfo.Data is FieldDefinitionViewModel)
            {
                // A drop from outside cannot add a second field with a FieldType the target
                // already holds.
                if (dropInfo.TargetCollection is IEnumerable<FieldDefinitionViewModel> &&
                    (dropInfo.TargetCollection as IEnumerable<FieldDefinitionViewModel>).Where(s => s.FieldType == (dropInfo.Data as FieldDefinitionViewModel).FieldType).Count() > 0)
                    return false;
                return true;
            }            
            return false;
        }

        protected static object GetObjectToInsert(object obj)
        {
            return obj;
        }

        protected static IList GetList(IEnumerable enumerable)
        {
            ICollectionView view = enumerable as ICollectionView;
            return ((view != null) ? (view.SourceCollection as IList) : (enumerable as IList));
        }

        protected static IEnumerable ExtractData(object data)
        {
            // Strings are enumerable too, so they are excluded here and wrapped as one item rather
            // than split into characters.
            return (((data is IEnumerable) && !(data is string)) ? (IEnumerable)data : Enumerable.Repeat(data, 1));
        }

        private static IEnumerable<FieldDefinitionViewModel> GetFieldDefinitions(object data)
        {
            if (data is FieldDefinitionViewModel)
            {
                return new[] {(FieldDefinitionViewModel) data};
            }
            if (data is IEnumerable<FieldDefinitionViewModel>)
            {
                return (IEnumerable<FieldDefinitionViewModel>) data;
            }
            return Enumerable.Empty<FieldDefinitionViewModel>();
        }
    }
}
