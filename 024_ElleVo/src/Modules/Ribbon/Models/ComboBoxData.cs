using System;
using System.Collections.Generic;
using System.Windows;

namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// A ribbon combo box: its entries and the selected one. SelectionChanged is raised when the
    /// user picks another entry in the ribbon.
    /// </summary>
    public class ComboBoxData : ControlData
    {
        private IEnumerable<ComboBoxItemData> items = new List<ComboBoxItemData>();
        private ComboBoxItemData selectedItem;

        public ComboBoxData()
        {
        }

        public ComboBoxData(string label)
            : base(label)
        {
        }

        public IEnumerable<ComboBoxItemData> Items
        {
            get { return items; }
            set { Set(ref items, value); }
        }

        public ComboBoxItemData SelectedItem
        {
            get { return selectedItem; }
            set { Set(ref selectedItem, value); }
        }

        public event EventHandler<ComboBoxItemData> SelectionChanged;

        /// <summary>
        /// Handles the ribbon tool's SelectedItemChanged: takes the new entry as the selection and
        /// raises SelectionChanged. Anything that is not an entry of this box is ignored.
        /// </summary>
        public void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!(e.NewValue is ComboBoxItemData newItem))
            {
                return;
            }

            SelectedItem = newItem;
            SelectionChanged?.Invoke(this, newItem);
        }
    }
}
