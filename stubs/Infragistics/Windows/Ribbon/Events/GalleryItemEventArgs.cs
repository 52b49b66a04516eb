// Stand-in for Infragistics WPF (Ribbon): GalleryItemEventArgs, the item a gallery event is about.
using System;

namespace Infragistics.Windows.Ribbon.Events
{
    public class GalleryItemEventArgs : EventArgs
    {
        public GalleryItemEventArgs(GalleryItem item)
        {
            Item = item;
        }

        public GalleryItem Item { get; }
    }
}
