/*
 * Builds a read-only display tree that mirrors a HierarchicalDataSource and its descendants,
 * captured once at construction. Each node copies the name and id and wraps every child
 * recursively, with the child's Parent pointing back. It also wraps each observable data source in
 * an ObservableDataSourceViewModel. All then walks the finished tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.ConfigurableInput.ViewModels
{
    public class HierarchicalDataSourceFormattableItems
    {
        public HierarchicalDataSourceFormattableItems(HierarchicalDataSource item)
        {
            Name = item.Name;
            Id = item.Id;

            List<HierarchicalDataSourceFormattableItems> children = new List<HierarchicalDataSourceFormattableItems>();
            foreach (HierarchicalDataSource child in item.Children)
            {
                // The root's Parent stays null unless it is set from outside. Every other node's
                // Parent is the node that built it.
                children.Add(new HierarchicalDataSourceFormattableItems(child) { Parent = this });
            }

            Children = new ReadOnlyCollection<HierarchicalDataSourceFormattableItems>(children);

            List<ObservableDataSourceViewModel> dataSources = new List<ObservableDataSourceViewModel>();
            foreach (var ods in item.ObservableDataSources)
            {
                dataSources.Add(new ObservableDataSourceViewModel(ods));
            }

            ObservableDataSources = new ReadOnlyCollection<ObservableDataSourceViewModel>(dataSources);
        }
        
        public string Name { get; protected set; }

        public Guid Id { get; protected set; }

        public HierarchicalDataSourceFormattableItems Parent { get; set; }

        public ReadOnlyCollection<HierarchicalDataSourceFormattableItems> Children { get; set; }

        public ReadOnlyCollection<ObservableDataSourceViewModel> ObservableDataSources { get; set; }

        public IEnumerable<HierarchicalDataSourceFormattableItems> All
        {
            get
            {
                // Yields depth first, each node before its children. Example: a root R with
                // children A (which has child A1) and B yields R, A, A1, B.
                yield return this;
                foreach (HierarchicalDataSourceFormattableItems child in Children)
                {
                    foreach (HierarchicalDataSourceFormattableItems item in child.All)
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Converting a node to text gives its name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
