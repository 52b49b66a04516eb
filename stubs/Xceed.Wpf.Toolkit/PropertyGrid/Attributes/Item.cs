// Stand-in for Xceed.Wpf.Toolkit: one value offered by an IItemsSource, with the text shown for it.
namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    public class Item
    {
        public string DisplayName { get; set; }

        public object Value { get; set; }
    }
}
