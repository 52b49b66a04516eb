// Stand-in for Infragistics WPF (Ribbon): GalleryItemEventArgs, the item a gallery event is about.
using System;

namespace Infragistics.Windows.Ribbon.Events
{
    public class GalleryItemEventArgs : EventArgs
    {
        public GalleryItem Item { get; }
    }
}
