/*
 * Supplies a fixed sample collection of four items, labelled A to D with values 1 to 4. It also
 * holds a SelectedItems list that raises a property change when the list is replaced.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.ComponentModel;

namespace ElleVo.Common.Charts.Views
{
    public class TestData : ObservableCollection<TestDataItem>
    {
        private ObservableCollection<object> _selectedItems;
        public ObservableCollection<object> SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                _selectedItems = value;
                // Calls the collection's protected OnPropertyChanged, so bindings to SelectedItems
                // hear when the list is replaced. Changes inside the list come only from its own
                // events.
                this.OnPropertyChanged(new PropertyChangedEventArgs("SelectedItems"));
            }
        }

        public TestData()
        {
            SelectedItems = new ObservableCollection<object>();
            this.Add(new TestDataItem {Label = "A", Value = 1});
            this.Add(new TestDataItem { Label = "B", Value = 2 });
            this.Add(new TestDataItem { Label = "C", Value = 3 });
            this.Add(new TestDataItem { Label = "D", Value = 4 });
        }
    }

    public class TestDataItem
    {
        public string Label
        {
            get; set;
        }
        public double Value
        {
            get; set;
        }
    }
}
