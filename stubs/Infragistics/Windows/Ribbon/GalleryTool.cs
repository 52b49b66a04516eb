// Stand-in for Infragistics WPF (Ribbon): GalleryTool, a list of gallery items that reports the clicked item.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Ribbon.Events;

namespace Infragistics.Windows.Ribbon
{
    public class GalleryTool : Control, IRibbonTool
    {
        public static readonly DependencyProperty IdProperty = RibbonToolHelper.IdProperty.AddOwner(typeof(GalleryTool));

        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }

        public ObservableCollection<GalleryItem> Items { get; } = new ObservableCollection<GalleryItem>();

        public event EventHandler<GalleryItemEventArgs> ItemClicked;
    }
}
