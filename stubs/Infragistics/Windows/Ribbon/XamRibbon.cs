// Stand-in for Infragistics WPF (Ribbon): XamRibbon, a plain WPF control that holds the ribbon's tabs, contextual groups, menus and quick access toolbar (no ribbon rendering).
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Infragistics.Windows.Ribbon
{
    public class XamRibbon : Control
    {
        public ObservableCollection<RibbonTabItem> Tabs { get; } = new ObservableCollection<RibbonTabItem>();

        public ObservableCollection<ContextualTabGroup> ContextualTabGroups { get; } = new ObservableCollection<ContextualTabGroup>();

        public QuickAccessToolbar QuickAccessToolbar { get; } = new QuickAccessToolbar();

        public ApplicationMenu2010 ApplicationMenu2010 { get; set; }

        public ApplicationMenu ApplicationMenu { get; set; }

        public bool IsMinimized { get; set; }

        public QuickAccessToolbarLocation QuickAccessToolbarLocation { get; set; }
    }
}
