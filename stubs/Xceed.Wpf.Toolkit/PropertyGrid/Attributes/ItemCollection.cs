// Stand-in for Xceed.Wpf.Toolkit: the list of values that an IItemsSource offers.
using System.Collections.Generic;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    public class ItemCollection : List<Item>
    {
        /// <summary>Adds <paramref name="value"/>, shown by its ToString text.</summary>
        public void Add(object value)
        {
            Add(new Item { Value = value, DisplayName = value?.ToString() ?? string.Empty });
        }
    }
}
