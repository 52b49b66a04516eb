/*
 * Wraps one gallery item data object in an Infragistics GalleryItem, binding its column span,
 * image, selection and text to the data through the SetBinding extension.
 */
using System.Windows;
using Infragistics.Windows.Ribbon;
using ElleVo.Common.Extensions;
using ElleVo.Modules.Ribbon.Models;

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
    internal class GalleryItemEx
    {
        public GalleryItem GalleryItem { get; } = new GalleryItem();

        public GalleryItemEx(GalleryItemDataIg galleryItemData)
        {
            GalleryItemData = galleryItemData;
            GalleryItem.Key = galleryItemData.Key;
            // The data object goes into Tag so that GalleryToolEx can find this item again when
            // removing it and can run its command on click.
            GalleryItem.Tag = GalleryItemData;
            GalleryItem.SetBinding(GalleryItem.ColumnSpanProperty, galleryItemData, o => o.ColumnSpan);
            GalleryItem.SetBinding(GalleryItem.ImageProperty, galleryItemData, o => o.Image);
            GalleryItem.SetBinding(GalleryItem.IsSelectedProperty, galleryItemData, o => o.IsSelected);
            GalleryItem.SetBinding(GalleryItem.TextProperty, galleryItemData, o => o.Text);
        }

        public GalleryItemDataIg GalleryItemData { get; }
    }
}
