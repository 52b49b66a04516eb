/*
 * Mirrors a HierarchicalDataSource tree as read-only display nodes. Each node copies the name and
 * id, builds its child nodes recursively with Parent pointing back, and wraps only the first
 * observable data source of its node, if any, in an ObservableDataSourceViewModel.
 */
using ElleVo.NavViewCore.Observations.ViewModels;

using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class HierarchicalDataSourceFormattableItems
    {
        public HierarchicalDataSourceFormattableItems(HierarchicalDataSource item)
        {
            Name = item.Name;
            Id = item.Id;
            var list = new List<HierarchicalDataSourceFormattableItems>();
            foreach (HierarchicalDataSource child in item.Children)
            {
                // Parent is set by the initializer after the child's constructor has finished, so
                // it is still null while that child builds its own children.
                list.Add(new HierarchicalDataSourceFormattableItems(child) { Parent = this });
            }
            Children = new System.Collections.ObjectModel.ReadOnlyCollection<HierarchicalDataSourceFormattableItems>(list);
            var observableDataSource = item.ObservableDataSources.FirstOrDefault();
            if (observableDataSource != null)
            {
                ObservableDataSource = new ObservableDataSourceViewModel(observableDataSource);
            }
        }
        public string Name { get; protected set; }
        public System.Guid Id { get; protected set; }

        public HierarchicalDataSourceFormattableItems Parent { get; set; }

        public ReadOnlyCollection<HierarchicalDataSourceFormattableItems> Children { get; set; }
        public ObservableDataSourceViewModel ObservableDataSource { get; }
        public IEnumerable<HierarchicalDataSourceFormattableItems> All
        {
            get
            {
                // Yields the node itself and then every descendant depth-first in pre-order, for
                // example root, first child, that child's children, then the second child.
                yield return this;
                foreach (var child in Children)
                {
                    foreach (var nestedChild in child.All)
                        yield return nestedChild;
                }
            }
        }
        public override string ToString()
        {
            return this.Name;
        }
    }
}
