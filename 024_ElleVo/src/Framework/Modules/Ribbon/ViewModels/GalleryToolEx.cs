/*
 * Builds an Infragistics GalleryTool from a gallery data object and keeps the tool's items in step
 * with the data's GalleryItems collection. Each data item is wrapped by GalleryItemEx, and the
 * wrapper's GalleryItem is added to the tool. Later changes to the collection add items, remove
 * them by matching Tag, or clear them all. A click on an item runs the command held by that item's
 * data, using that data's parameter.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Events;
using ElleVo.Modules.Ribbon.Models;

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
    internal class GalleryToolEx
    {
        public GalleryTool GalleryTool { get; } = new GalleryTool();

        public GalleryToolEx(GalleryDataIg galleryData)
        {
            GalleryData = galleryData;
            GalleryTool.Tag = GalleryData;
            GalleryTool.Id = galleryData.Id;
            // Existing items are added before the handler is attached, so the handler only sees
            // changes made after construction.
            AddItems(galleryData.GalleryItems);
            galleryData.GalleryItems.CollectionChanged += OnGalleryItemsCollectionChanged;
            GalleryTool.ItemClicked += OnItemClicked;
        }

        public GalleryDataIg GalleryData { get; }

        private void OnGalleryItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddItems(e.NewItems!.Cast<GalleryItemDataIg>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveItems(e.OldItems!.Cast<GalleryItemDataIg>());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ClearItems();
                    break;
                // Replace and Move changes leave the tool's items as they are.
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        private void AddItems(IEnumerable<GalleryItemDataIg> items)
        {
            foreach (var item in items)
            {
                GalleryTool.Items.Add(new GalleryItemEx(item).GalleryItem);
            }
        }

        private void RemoveItems(IEnumerable<GalleryItemDataIg> items)
        {
            foreach (var item in items)
            {
                // Matches by reference against the Tag that GalleryItemEx set to the data object.
                // A data item with no matching tool item is skipped.
                var existingGalleryItem = GalleryTool.Items.FirstOrDefault(i => i.Tag == item);
                if (existingGalleryItem != null)
                {
                    GalleryTool.Items.Remove(existingGalleryItem);
                }
            }
        }

        private void ClearItems()
        {
            // Removes every item in the tool; nothing is rebuilt from the collection here.
            GalleryTool.Items.Clear();
        }

        private void OnItemClicked(object? sender, GalleryItemEventArgs e)
        {
            // Clicked items whose Tag is not a GalleryItemDataIg are ignored.
            if (e.Item.Tag is not GalleryItemDataIg galleryItemData)
            {
                return;
            }

            // Nothing runs when the command is null or CanExecute returns false for the item's
            // parameter.
            if (galleryItemData.Command != null && galleryItemData.Command.CanExecute(galleryItemData.CommandParameter))
            {
                galleryItemData.Command.Execute(galleryItemData.CommandParameter);
            }
        }
    }
}
