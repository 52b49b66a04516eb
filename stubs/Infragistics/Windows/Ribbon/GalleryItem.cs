// Stand-in for Infragistics WPF (Ribbon): GalleryItem, one entry of a gallery tool.
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows.Ribbon
{
    public class GalleryItem : DependencyObject
    {
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.Register(
            "ColumnSpan", typeof(int), typeof(GalleryItem), new PropertyMetadata(1));

        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
            "Image", typeof(ImageSource), typeof(GalleryItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(GalleryItem), new PropertyMetadata(false));

        /// <summary>
        /// Unlike the library's GalleryItem, Text and Image have no properties here; use GetValue
        /// and SetValue with these fields.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(GalleryItem), new PropertyMetadata(null));

        public string Key { get; set; }

        public object Tag { get; set; }
    }
}
