/*
 * A WPF user control that mirrors a list's selection into a private collection, adding the items
 * each selection-change event reports as selected and removing those it reports as deselected.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ElleVo.UsblCal.ViewModels;

namespace ElleVo.UsblCal.Views
{
    /// <summary>
    /// Interaction logic for DeltaCoordinateView.xaml
    /// </summary>
    public partial class DeltaCoordinateView : UserControl
    {
        private ObservableCollection<object> selectedItems;
        public DeltaCoordinateView()
        {
            this.InitializeComponent();
            this.selectedItems = new ObservableCollection<object>();
        }

        /// <summary>
        /// Additions run before removals, so an item both added and removed in one event ends up
        /// absent, and removing an item that is not held does nothing.
        /// </summary>
        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool trigger = false;
            // The trigger flag is set whenever either list is present, even if it is empty.
            if (e != null && e.AddedItems != null)
            {
                trigger = true;
                foreach (var item in e.AddedItems)
                {
                    this.selectedItems.Add(item);
                }
            }
            if (e != null && e.RemovedItems != null)
            {
                trigger = true;
                foreach (var item in e.RemovedItems)
                {
                    this.selectedItems.Remove(item);
                }
            }

            if (trigger)
            {
                var vm = this.DataContext as StationDataViewModel;
            }
        }
    }
}
