/*
 * Code-behind for a user control. It keeps its DataContext as a view-model reference and handles
 * four list actions. A double-click on an image list opens a preview window. Delete, Up and Down
 * edit the ObservableCollection bound to TabControl.ItemsSource in place. The handlers act only
 * when that source is an ObservableCollection of ImageData and otherwise do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Maps.Views
{
    /// <summary>
    /// Interaction logic for MapChartBuilderView.xaml
    /// </summary>
    public partial class MapChartBuilderView : UserControl
    {
        /// <summary>
        /// Holds DataContext cast to the view model, or null when DataContext is of another type.
        /// </summary>
        MapChartBuilderViewModel _mapChartBuilderViewModel;

        public MapChartBuilderView()
        {
            InitializeComponent();
            SetColumnDataContext();
            // Reruns the cast whenever DataContext is replaced, so the field follows the current
            // context.
            DataContextChanged += (o, e) => { SetColumnDataContext(); };
        }

        private void SetColumnDataContext()
        {
            _mapChartBuilderViewModel = DataContext as MapChartBuilderViewModel;
        }

        private void ListBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //Image Preview Pane
            var listBox = sender as ListBox;
            if (listBox != null && listBox.SelectedItem is ImageData imageData)
            {
                // Each double-click opens a new, independent window with no owner set. Several
                // previews can be open at once.
                new Window
                {
                    Title = "Full-Size Image",
                    Width = 800,  // Adjustable size
                    Height = 600,
                    Content = new Image
                    {
                        Source = imageData.Image, // WPF Image source
                        Stretch = System.Windows.Media.Stretch.Uniform // Preserves aspect ratio
                    }
                }.Show();
            }
        }

        private void Delete_OnClick(object sender, RoutedEventArgs e)
        {
            if (TabControl.SelectedItem != null)
            {
                var selectedItem = TabControl.SelectedItem;

                if (TabControl.ItemsSource is System.Collections.ObjectModel.ObservableCollection<ImageData> collection)
                {
                    // Removes by reference. The control then updates its own selection once the
                    // collection raises its change notification.
                    collection.Remove((ImageData)selectedItem);
                }
            }
        }

        private void Up_OnClick(object sender, RoutedEventArgs e)
        {
            // The index > 0 guard excludes both "no selection" (-1) and the first item.
            if (TabControl.ItemsSource is System.Collections.ObjectModel.ObservableCollection<ImageData> collection && TabControl.SelectedIndex > 0)
            {
                int selectedIndex = TabControl.SelectedIndex;
                var item = collection[selectedIndex];

                // Moving is done as remove then insert. For example, with index 2 the item is
                // removed and reinserted at 1. The removal drops the selection, so SelectedIndex
                // is set again afterwards.
                collection.RemoveAt(selectedIndex);
                collection.Insert(selectedIndex - 1, item);

                // Keep the item selected
                TabControl.SelectedIndex = selectedIndex - 1;
            }
        }

        private void Down_OnClick(object sender, RoutedEventArgs e)
        {
            // The guard allows indices 0 through Count-2. For example, with Count 3, index 1 moves
            // to 2, while index 2 already sits last and is left alone.
            if (TabControl.ItemsSource is System.Collections.ObjectModel.ObservableCollection<ImageData> collection && TabControl.SelectedIndex >= 0 && TabControl.SelectedIndex < collection.Count - 1)
            {
                int selectedIndex = TabControl.SelectedIndex;
                var item = collection[selectedIndex];

                collection.RemoveAt(selectedIndex);
                collection.Insert(selectedIndex + 1, item);

                // Keep the item selected
                TabControl.SelectedIndex = selectedIndex + 1;
            }
        }
    }
}
