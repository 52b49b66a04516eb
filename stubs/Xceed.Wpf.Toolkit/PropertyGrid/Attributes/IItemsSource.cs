// Stand-in for Xceed.Wpf.Toolkit: the values offered for a property grid row.
namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    public interface IItemsSource
    {
        ItemCollection GetValues();
    }
}
