/*
 * Code-behind for the chart builder's slide list. It keeps a typed reference to the view model
 * taken from DataContext and opens a double-clicked image in its own window. It also deletes or
 * reorders the selected slide. Edits act on the TabControl's ItemsSource collection and do nothing
 * when that source is not an ObservableCollection<ImageData>.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ElleVo.Maps3DX.ViewModels;

namespace ElleVo.Maps3DX.Views
{
    /// <summary>
    /// Interaction logic for Map3DxChartBuilderView.xaml
    /// </summary>
    public partial class Map3DxChartBuilderView : UserControl
    {
        private Map3DxChartBuilderViewModel _mapChartBuilderViewModel;

        public Map3DxChartBuilderView()
        {
            InitializeComponent();

            SetColumnDataContext();
            DataContextChanged +=
                (o, e) =>
                {
                    SetColumnDataContext();
                };
        }

        private void SetColumnDataContext()
        {
            // Refreshed on every DataContext change, and becomes null when the context is not a
            // Map3DxChartBuilderViewModel.
            _mapChartBuilderViewModel = DataContext as Map3DxChartBuilderViewModel;
        }

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBox listBox)
            {
                if (listBox.SelectedItem is ImageData item)
                {
                    // Shows the selected slide's lazily created bitmap, uniformly scaled, in a
                    // non-modal 800x600 window, and each double-click opens another window.
                    var window = new Window
                    {
                        Title = "Full-Size Image",
                        Width = 800,
                        Height = 600,
                        Content = new Image { Source = item.Image, Stretch = System.Windows.Media.Stretch.Uniform }
                    };
                    window.Show();
                }
            }
        }

        private void Delete_OnClick(object sender, RoutedEventArgs e)
        {
            // Check if anything is selected in the TabControl
            if (TabControl.SelectedItem != null)
            {
                // Get the selected item
                var selectedItem = TabControl.SelectedItem;

                // While ItemsSource is set, WPF does not allow editing the TabControl's Items
                // directly, so the slide is removed from the source collection.
                var imageDataCollection = TabControl.ItemsSource as System.Collections.ObjectModel.ObservableCollection<ImageData>;

                // Remove the selected item from the collection
                imageDataCollection?.Remove((ImageData)selectedItem);
            }
        }

        /// <summary>
        /// Moves the selected slide one place earlier and reselects it. For example, index 2 is
        /// removed and reinserted at 1, and SelectedIndex becomes 1. Index 0 or no selection (-1)
        /// does nothing.
        /// </summary>
        private void Up_OnClick(object sender, RoutedEventArgs e)
        {
            var imageDataCollection = TabControl.ItemsSource as System.Collections.ObjectModel.ObservableCollection<ImageData>;
            int selectedIndex = TabControl.SelectedIndex;

            if (imageDataCollection != null && selectedIndex > 0)
            {
                var selectedItem = imageDataCollection[selectedIndex];
                imageDataCollection.RemoveAt(selectedIndex);
                imageDataCollection.Insert(selectedIndex - 1, selectedItem);

                // Move the selection up
                TabControl.SelectedIndex = selectedIndex - 1;
            }
        }

        private void Down_OnClick(object sender, RoutedEventArgs e)
        {
            var imageDataCollection = TabControl.ItemsSource as System.Collections.ObjectModel.ObservableCollection<ImageData>;
            int selectedIndex = TabControl.SelectedIndex;

            // Mirror of Up_OnClick that needs a selection other than the last item. For example,
            // with 3 slides only indices 0 and 1 can move, and index 1 goes to 2.
            if (imageDataCollection != null && selectedIndex >= 0 && selectedIndex < imageDataCollection.Count - 1)
            {
                var selectedItem = imageDataCollection[selectedIndex];
                imageDataCollection.RemoveAt(selectedIndex);
                imageDataCollection.Insert(selectedIndex + 1, selectedItem);

                // Move the selection down
                TabControl.SelectedIndex = selectedIndex + 1;
            }
        }
    }
}
