// Stand-in for Xceed.Wpf.AvalonDock: a layout element holding an ordered list of children.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xceed.Wpf.AvalonDock.Layout
{
    public abstract class LayoutGroup<T> : LayoutElement, ILayoutContainer
        where T : LayoutElement
    {
        protected LayoutGroup()
        {
            Children = new ObservableCollection<T>();
            Children.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                {
                    foreach (T item in e.OldItems)
                    {
                        if (item.Parent == this)
                        {
                            item.Parent = null;
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (T item in e.NewItems)
                    {
                        // Unlike AvalonDock, which first takes an added item out of any other
                        // container holding it, this stub only sets Parent.
                        item.Parent = this;
                    }
                }

                Root?.OnLayoutChanged();
            };
        }

        public ObservableCollection<T> Children { get; }

        IEnumerable<ILayoutElement> ILayoutContainer.Children => Children.Cast<ILayoutElement>();

        public void RemoveChild(ILayoutElement element)
        {
            if (element is T child)
            {
                Children.Remove(child);
            }
        }
    }
}
