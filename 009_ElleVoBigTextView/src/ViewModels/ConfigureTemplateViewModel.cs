/*
 * Edits one TextTemplate through a working copy. The constructor copies the template's item
 * templates into ItemTemplates, and the commands add, insert, remove, reorder and select entries
 * there without touching the template. Each list edit sets listChanged, and that flag together
 * with a differing Name makes HasChanges true. SaveChanges writes Name back and rebuilds the
 * template's items from the copy in order, while RevertChanges refills the copy from the template
 * instead. Both reset listChanged and leave Name equal to the template's, so HasChanges is false
 * afterwards.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElleVo.BigTextView.ViewModels
{
    internal class ConfigureTemplateViewModel : SaveableScreen
    {
        /// <summary>
        /// The template being configured; only SaveChanges writes to it, and it is the baseline for
        /// HasChanges and RevertChanges.
        /// </summary>
        TextTemplate template = null;
        /// <summary>
        /// Set by every list edit and cleared by SaveChanges and RevertChanges; edits to the
        /// properties of an entry itself do not set it.
        /// </summary>
        bool listChanged = false;

        string name = null;

        /// <summary>
        /// Backing field for SelectedItem; the insert, remove and move commands all act relative to
        /// it.
        /// </summary>
        TextItemTemplate selectedItem = null;


        /// <summary>
        /// availableItemsSource is the templateable item whose Children feed AvailableItems. The
        /// list is copied so edits stay local until SaveChanges, but the entries are the same
        /// objects the template holds.
        /// </summary>
        public ConfigureTemplateViewModel(TextTemplate template, TextItem availableItemsSource)
            : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            this.template = template;
            ItemTemplates = new ObservableCollection<TextItemTemplate>(template.ItemTemplates);
            AvailableItemsSource = availableItemsSource;

            // Description is assigned only here and has a private setter, so it keeps the value it
            // had at construction.
            Description = template.Description;
            Name = template.Name;
        }

        public TextTemplate Template
        {
            get { return this.template; }
        }
        public TextItem AvailableItemsSource { get; private set; }
        /// <summary>
        /// Returns the source item's Children each time it is read.
        /// </summary>
        public IEnumerable<TextItem> AvailableItems
        {
            get { return AvailableItemsSource.Children; }
        }


        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyOfPropertyChange("Name");
            }
        }
        public string Description { get; private set; }

        public ObservableCollection<TextItemTemplate> ItemTemplates { get; set; }
        public TextItemTemplate SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                NotifyOfPropertyChange("SelectedItem");
            }
        }

        #region Add/Insert/Remove
        /// <summary>
        /// A new RelayCommand is built on every read; a parameter that is not a TextItem becomes
        /// null and disables the command.
        /// </summary>
        public System.Windows.Input.ICommand AddItemCommand
        {
            get
            {
                return new RelayCommand(param => AddItem(param as TextItem), param => CanAddItem(param as TextItem));
            }
        }
        void AddItem(TextItem textItem)
        {
            if (CanAddItem(textItem))
            {
                // Climbs from the chosen item to the nearest templateable ancestor, the item
                // itself included, or to the root when there is none.
                TextItem parentTextItem = textItem;
                while (!parentTextItem.IsTemplateable && parentTextItem.Parent != null)
                {
                    parentTextItem = parentTextItem.Parent;
                }

                // The stored path is made relative to that ancestor: for an item at "A/B/C" under
                // a templateable "A/B", the ancestor path's length of 3 is cut off, leaving "/C".
                string path = textItem.Path;
                if (textItem.Path.Contains(parentTextItem.Path))
                {
                    path = textItem.Path.Substring(parentTextItem.Path.Length);
                }

                TextPropertyTemplate tpt = new TextPropertyTemplate(textItem.Name, path);
                ItemTemplates.Add(tpt);
                // The new entry is appended and selected, so the insert and move commands then act
                // on it.
                SelectedItem = tpt;

                listChanged = true;
            }
        }
        bool CanAddItem(TextItem textItem)
        {
            return textItem != null && textItem.IsSelectable;
        }

        public System.Windows.Input.ICommand InsertItemCommand
        {
            get
            {
                return new RelayCommand(param => InsertItem(param as TextItem), param => CanInsertItem(param as TextItem));
            }
        }
        void InsertItem(TextItem textItem)
        {
            if (CanInsertItem(textItem))
            {
                // The new entry goes in at the selected entry's index, so it lands directly above
                // the selection and the selected entry shifts down; with the selection at index 2,
                // the new entry takes index 2.
                int idx = ItemTemplates.IndexOf(selectedItem);

                TextItem parentTextItem = textItem;
                while (!parentTextItem.IsTemplateable && parentTextItem.Parent != null)
                {
                    parentTextItem = parentTextItem.Parent;
                }

                string path = textItem.Path;
                if (textItem.Path.Contains(parentTextItem.Path))
                {
                    path = textItem.Path.Substring(parentTextItem.Path.Length);
                }

                TextPropertyTemplate tpt = new TextPropertyTemplate(textItem.Name, path);
                ItemTemplates.Insert(idx, tpt);
                SelectedItem = tpt;

                listChanged = true;
            }
        }
        bool CanInsertItem(TextItem textItem)
        {
            // A selected entry is required besides a selectable item, because it gives the insert
            // position.
            return textItem != null && textItem.IsSelectable && selectedItem != null;
        }

        public System.Windows.Input.ICommand RemoveItemCommand
        {
            get
            {
                // Enabled only while an entry is selected; the command parameter is ignored.
                return new RelayCommand(param => RemoveItem(), param => selectedItem != null);
            }
        }
        void RemoveItem()
        {
            if (selectedItem != null)
            {
                // The index is taken before removal so that the entry sliding into that slot
                // becomes the next selection; removing index 1 of 4 selects the entry formerly at
                // index 2.
                int idx = ItemTemplates.IndexOf(selectedItem);

                ItemTemplates.RemoveAt(idx);
                // After removing the last entry, the selection moves to the new last one; when the
                // list is empty idx is -1 and the selection is cleared.
                if (idx >= ItemTemplates.Count)
                {
                    idx = ItemTemplates.Count - 1;
                }

                SelectedItem = idx >= 0 ? ItemTemplates[idx] : null;

                listChanged = true;
            }
        }

        public System.Windows.Input.ICommand AddHeaderCommand
        {
            get
            {
                return new RelayCommand(param => AddHeader());
            }
        }
        void AddHeader()
        {
            // Header entries need no text item, so no enable condition is passed and the command
            // just appends.
            TextHeaderTemplate th = new TextHeaderTemplate("Header");
            ItemTemplates.Add(th);
            SelectedItem = th;

            listChanged = true;
        }

        public System.Windows.Input.ICommand AddLabelCommand
        {
            get
            {
                return new RelayCommand(param => AddLabel());
            }
        }
        void AddLabel()
        {
            // Same flow as AddHeader, appending a label entry and selecting it.
            TextLabelTemplate tl = new TextLabelTemplate("Header");
            ItemTemplates.Add(tl);
            SelectedItem = tl;

            listChanged = true;
        }
        #endregion

        #region MoveUp/MoveDown
        /// <summary>
        /// Acts on the current selection rather than on the command parameter.
        /// </summary>
        public System.Windows.Input.ICommand MoveUpCommand
        {
            get
            {
                return new RelayCommand(param => MoveItemUp(selectedItem), param => selectedItem != null && CanMoveItemUp(selectedItem));
            }
        }
        /// <summary>
        /// False for the first entry and for an item not in the list, since IndexOf returns -1
        /// there.
        /// </summary>
        public bool CanMoveItemUp(TextItemTemplate item)
        {
            return ItemTemplates.IndexOf(item) > 0;
        }
        void MoveItemUp(TextItemTemplate item)
        {
            if (CanMoveItemUp(item))
            {
                // The selection is captured before the swap and assigned again afterwards, so the
                // moved entry stays selected after its slot is replaced.
                TextItemTemplate tempItem = selectedItem;
                int idx = ItemTemplates.IndexOf(item);
                TextItemTemplate itemDown = ItemTemplates[idx];
                TextItemTemplate itemUp = ItemTemplates[idx - 1];

                // The swap uses two indexer assignments: with entries [X, Y] and Y selected at
                // index 1, index 0 becomes Y and index 1 becomes X.
                ItemTemplates[idx - 1] = itemDown;
                ItemTemplates[idx] = itemUp;

                SelectedItem = tempItem;

                listChanged = true;
            }
        }

        public System.Windows.Input.ICommand MoveDownCommand
        {
            get
            {
                return new RelayCommand(param => MoveItemDown(selectedItem), param => selectedItem != null && CanMoveItemDown(selectedItem));
            }
        }
        public bool CanMoveItemDown(TextItemTemplate item)
        {
            // With three entries, index 2 gives 2 < 2, which is false, so the last entry cannot
            // move down.
            return ItemTemplates.IndexOf(item) < ItemTemplates.Count - 1;
        }
        public void MoveItemDown(TextItemTemplate item)
        {
            if (CanMoveItemDown(item))
            {
                TextItemTemplate tempItem = selectedItem;
                int idx = ItemTemplates.IndexOf(item);
                TextItemTemplate itemUp = ItemTemplates[idx];
                TextItemTemplate itemDown = ItemTemplates[idx + 1];

                ItemTemplates[idx] = itemDown;
                ItemTemplates[idx + 1] = itemUp;

                SelectedItem = tempItem;

                listChanged = true;
            }
        }
        #endregion

        /// <summary>
        /// Only the name and the list flag count; Description is not editable here, and property
        /// edits inside entries are not seen.
        /// </summary>
        public override bool HasChanges()
        {
            if (Name != template.Name)
            {
                return true;
            }

            if (listChanged)
            {
                return true;
            }

            return false;
        }
        public override void SaveChanges()
        {
            if (Name != template.Name)
            {
                template.Name = Name;
            }

            // The template's items are cleared and re-added in the copy's order, so removals and
            // reordering carry over as well as additions.
            template.ClearTemplateItems();
            foreach (TextItemTemplate item in ItemTemplates)
            {
                template.AddItem(item);
            }

            listChanged = false;
        }
        public override void RevertChanges()
        {
            if (Name != template.Name)
            {
                Name = template.Name;
            }

            // The copy is rebuilt from the template's items, and a selection no longer among them
            // is cleared so that SelectedItem never refers to an entry outside the list.
            ItemTemplates.Clear();
            foreach (TextItemTemplate item in template.ItemTemplates)
            {
                ItemTemplates.Add(item);
            }
            if (selectedItem != null && !ItemTemplates.Contains(selectedItem))
            {
                SelectedItem = null;
            }

            listChanged = false;
        }
    }
}
