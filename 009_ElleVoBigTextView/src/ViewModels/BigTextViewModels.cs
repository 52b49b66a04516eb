/*
 * Models one row of a large-text display as an ordered, observable list of items, each either a
 * fixed label or a live value bound to a TextItem. Rows can be saved to and loaded from XML and
 * edited by drag and drop. Each item writes its own class name into a Type attribute, and the
 * factory uses that name to rebuild the right subclass on load. Values are resolved back to
 * TextItems by Id. The item collection accepts dropped TextItems as new values and dropped row
 * items as moves. The trash collection accepts only row items and removes them from their source
 * list.
 */
using Caliburn.Micro;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.DragDrop;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;

namespace ElleVo.BigTextView.ViewModels
{
    static class BigTextItemFactory
    {
        public static BigTextItem Create(XElement element, IEnumerable<TextItem> availableItems)
        {
            // The Type value is the class name written by BigTextItem.ToXElement, so renaming
            // either subclass breaks loading of saved rows. An unknown or missing type throws
            // rather than being skipped.
            var type = (string)element.Attribute("Type");
            switch (type)
            {
                case "BigTextLabel":
                    return new BigTextLabel(element);
                case "BigTextValue":
                    return new BigTextValue(element, availableItems);
                default:
                    throw new ArgumentOutOfRangeException(type);
            }
        }
    }

    public abstract class BigTextItem : BindableObject
    {
        public BigTextItem()
        {
        }

        internal BigTextItem(XElement element)
        {
        }

        /// <summary>
        /// Writes only the Type attribute that BigTextItemFactory dispatches on; subclasses append
        /// their own data to this element.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Type", GetType().Name)
            );
        }
    }

    class BigTextLabel : BigTextItem
    {
        const string DefaultLabel = "--";

        public BigTextLabel(string label)
        {
            this.label = label;
        }

        internal BigTextLabel(XElement element)
            : base(element)
        {
            if (element != null)
            {
                // A missing Label attribute loads as "--", the same text that
                // BigTextRowViewModel.Add gives a new label.
                label = (string)element.Attribute("Label") ?? DefaultLabel;
            }
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // Label must be non-null here, since XAttribute does not accept a null value.
            element.Add(
                new XAttribute("Label", Label)
            );
            return element;
        }

        public string Label
        {
            get => label;
            set
            {
                if (value != label)
                {
                    label = value;
                    NotifyOfPropertyChange("Label");
                }
            }
        }

        protected string label;
    }

    class BigTextValue : BigTextItem
    {
        public BigTextValue(TextItem item)
        {
            if (item == null)
                throw new ArgumentNullException();

            TextItem = item;
        }

        internal BigTextValue(XElement element, IEnumerable<TextItem> availableItems)
            : base(element)
        {
            // Restores the link by Id only. The Guid cast throws if the Id attribute is absent,
            // and First throws if no available item has that Id. The Name written by ToXElement is
            // not read back.
            TextItem = availableItems.First(i => i.Id == (Guid)element.Attribute("Id"));
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(
                new XAttribute("Id", TextItem.Id),
                new XAttribute("Name", TextItem.Name)
            );
            return element;
        }

        public TextItem TextItem { get; private set; }
    }

    class BigTextItemCollection : ObservableCollection<BigTextItem>, IDropTarget
    {
        #region Implementation of IDropTarget

        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            if (CanAcceptData(dropInfo))
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                dropInfo.Effects = DragDropEffects.Copy;
            }
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            // Dropping a raw TextItem creates a new BigTextValue and leaves the source untouched,
            // matching the Copy effect set in DragOver.
            if (dropInfo.Data is TextItem item)
            {
                // Targets are tried in order: a position inside an item collection, then a
                // collection under the pointer, then a whole row, where the item is appended.
                if (dropInfo.TargetCollection is BigTextItemCollection)
                {
                    BigTextItemCollection targetList = dropInfo.TargetCollection as BigTextItemCollection;

                    int insertIndex = dropInfo.InsertIndex;
                    targetList.Insert(dropInfo.InsertIndex, new BigTextValue(item));
                }
                else if (dropInfo.TargetItem != dropInfo.TargetCollection && dropInfo.TargetItem is BigTextItemCollection)
                {
                    (dropInfo.TargetItem as BigTextItemCollection).Add(new BigTextValue(item));
                }
                else if (dropInfo.TargetItem is BigTextRowViewModel)
                {
                    (dropInfo.TargetItem as BigTextRowViewModel).Add(item);
                }
            }
            else if (dropInfo.Data is BigTextItem itemMove)
            {
                // Moves remove the item from the source by the drag's SourceIndex before
                // inserting, so the drag must start in a BigTextItemCollection.
                BigTextItemCollection sourceList = dropInfo.DragInfo.SourceCollection as BigTextItemCollection;
                if (itemMove != null && sourceList != null)
                {
                    if (dropInfo.TargetCollection is BigTextItemCollection)
                    {
                        // move between collections
                        sourceList.RemoveAt(dropInfo.DragInfo.SourceIndex);

                        BigTextItemCollection targetList = dropInfo.TargetCollection as BigTextItemCollection;

                        int insertIndex = dropInfo.InsertIndex;
                        // Within the same list, removing an item that sits before the insert point
                        // shifts later items down by one. For example, in [A, B, C], dragging A
                        // from index 0 to insert index 2 first gives [B, C]; the index becomes 1,
                        // giving [B, A, C].
                        if (targetList == sourceList && dropInfo.DragInfo.SourceIndex < insertIndex)
                            insertIndex--;
                        // An insert index past the end falls back to appending.
                        if (targetList.Count >= insertIndex)
                            targetList.Insert(insertIndex, itemMove);
                        else
                            targetList.Add(itemMove);
                    }
                    else if (dropInfo.TargetItem != dropInfo.TargetCollection && dropInfo.TargetItem is BigTextItemCollection)
                    {
                        // move to another collection
                        sourceList.RemoveAt(dropInfo.DragInfo.SourceIndex);

                        (dropInfo.TargetItem as BigTextItemCollection).Add(itemMove);
                    }
                    else if (dropInfo.TargetItem is BigTextRowViewModel)
                    {
                        sourceList.RemoveAt(dropInfo.DragInfo.SourceIndex);

                        (dropInfo.TargetItem as BigTextRowViewModel).Items.Add(itemMove);
                    }
                }
            }
        }
        #endregion

        protected static bool CanAcceptData(IDropInfo dropInfo)
        {
            // TextItems are accepted only when IsSelectable; any BigTextItem is accepted.
            if (dropInfo.Data is TextItem && (dropInfo.Data is TextItem item))
                return item != null && item.IsSelectable;

            return (dropInfo.Data is BigTextItem);
        }
    }

    class BigTextRowViewModel : Screen, IAddRemove
    {
        public BigTextRowViewModel()
        {
            Items = new BigTextItemCollection();
        }

        /// <summary>
        /// Clearing the selection runs the SelectedItem setter, which deactivates the selected item
        /// along with the row.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            SelectedItem = null;
        }

        public BigTextRowViewModel(XElement element, List<TextItem> availableItems)
        {
            this.Items = new BigTextItemCollection();

            // Reads the "Item" children written by ToXElement in document order, so a reloaded row
            // keeps its item order.
            foreach (XElement e in element.Elements("Item"))
            {
                var item = BigTextItemFactory.Create(e, availableItems);
                if (item != null)
                {
                    Items.Add(item);
                }
            }
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);

            foreach (var item in Items)
                element.Add(item.ToXElement("Item"));

            return element;
        }

        public BigTextItemCollection Items { get; set; }

        public BigTextItem SelectedItem
        {
            get => selectedItem;
            set
            {
                if (selectedItem != value)
                {
                    // The old selection is deactivated before switching. The row activates itself
                    // before activating the new item, so the new item is activated within an
                    // active row.
                    if (selectedItem != null)
                        selectedItem.TryDeactivate(false);

                    selectedItem = value;

                    if (selectedItem != null)
                    {
                        if (!IsActive)
                            this.TryActivate();

                        selectedItem.TryActivate();
                    }

                    NotifyOfPropertyChange(() => SelectedItem);
                }
            }
        }

        public void UpdateDisplay(TimeSpan now)
        {
            // Only values carry live data, so labels are skipped and the time is passed on to each
            // bound TextItem.
            foreach (var x in Items.Where(s => s is BigTextValue))
            {
                (x as BigTextValue).TextItem.UpdateDisplay(now);
            }
        }

        public ICommand RemoveItemCommand
        {
            get
            {
                if (removeItemCommand == null)
                {
                    removeItemCommand = new RelayCommand(param => Remove(),
                        param => CanRemove()
                    );
                }

                return removeItemCommand;
            }
        }

        public bool CanRemove()
        {
            return SelectedItem != null;
        }

        public void Remove()
        {
            Items.Remove(SelectedItem);
        }

        public bool CanAdd()
        {
            return true;
        }

        public void Add()
        {
            // New labels start with the same "--" placeholder used when loading a label that has
            // no text.
            Items.Add(new BigTextLabel("--"));
        }

        public void Add(TextItem item)
        {
            // Appends a value bound to the given item; a null item throws from the BigTextValue
            // constructor.
            Items.Add(new BigTextValue(item));
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

        BigTextItem selectedItem;
        RelayCommand removeItemCommand;
    }

    class TrashCollection : ObservableCollection<BigTextItem>, IDropTarget
    {
        public void DragOver(IDropInfo dropInfo)
        {
            if (CanAcceptData(dropInfo))
            {
                dropInfo.Effects = DragDropEffects.Copy;
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            }
        }

        /// <summary>
        /// Nothing is added to the trash itself: a drop only removes the dragged item from its
        /// source list. The item is found there by IndexOf rather than by the drag's SourceIndex.
        /// </summary>
        public void Drop(IDropInfo dropInfo)
        {
            int insertIndex = dropInfo.InsertIndex;
            var sourceList = GetList(dropInfo.DragInfo.SourceCollection);

            if (dropInfo.Data is BigTextItem)
            {
                int index = sourceList.IndexOf(dropInfo.Data);
                sourceList.RemoveAt(index);
            }
        }


        protected static bool CanAcceptData(IDropInfo dropInfo)
        {
            return dropInfo.Data is BigTextItem;
        }

        /// <summary>
        /// Unwraps a collection view to its underlying list, so removal acts on the real collection
        /// rather than on a filtered or sorted view of it.
        /// </summary>
        protected static System.Collections.IList GetList(System.Collections.IEnumerable enumerable)
        {
            if (enumerable is ICollectionView)
                return ((ICollectionView)enumerable).SourceCollection as System.Collections.IList;
            else
                return enumerable as System.Collections.IList;
        }
    }
}
