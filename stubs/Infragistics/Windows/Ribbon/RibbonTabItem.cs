// Stand-in for Infragistics WPF (Ribbon): RibbonTabItem, a tab item whose content lists its ribbon groups.
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Infragistics.Windows.Ribbon
{
    public class RibbonTabItem : TabItem
    {
        public RibbonTabItem()
        {
            Content = new ItemsControl { ItemsSource = RibbonGroups };
        }

        public ObservableCollection<RibbonGroup> RibbonGroups { get; } = new ObservableCollection<RibbonGroup>();
    }
}
