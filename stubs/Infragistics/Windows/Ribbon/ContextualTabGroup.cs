// Stand-in for Infragistics WPF (Ribbon): ContextualTabGroup, a captioned set of tabs shown while visible.
using System.Collections.ObjectModel;
using System.Windows;

namespace Infragistics.Windows.Ribbon
{
    public class ContextualTabGroup : DependencyObject
    {
        public static readonly DependencyProperty CaptionProperty = RibbonToolHelper.CaptionProperty.AddOwner(typeof(ContextualTabGroup));

        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            "IsVisible", typeof(bool), typeof(ContextualTabGroup), new PropertyMetadata(false));

        public ObservableCollection<RibbonTabItem> Tabs { get; } = new ObservableCollection<RibbonTabItem>();
    }
}
