// Stand-in for Infragistics WPF (Editors): ComboBoxItemsProvider, the items and display path of a combo editor.
using System.Collections.ObjectModel;

namespace Infragistics.Windows.Editors
{
    public class ComboBoxItemsProvider
    {
        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();

        public string DisplayMemberPath { get; set; }
    }
}
