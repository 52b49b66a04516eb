// Stand-in for Infragistics WPF (Editors): XamComboEditor, a plain WPF combo box fed by an items provider.
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.Editors
{
    public class XamComboEditor : ComboBox
    {
        private ComboBoxItemsProvider itemsProvider;

        public ComboBoxItemsProvider ItemsProvider
        {
            get { return itemsProvider; }
            set
            {
                itemsProvider = value;
                ItemsSource = value?.Items;
                DisplayMemberPath = value?.DisplayMemberPath;
            }
        }

        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var oldValue = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            var newValue = e.AddedItems.Count > 0 ? e.AddedItems[0] : null;
            SelectedItemChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(oldValue, newValue));
        }
    }
}
