// Stand-in for Xceed.Wpf.AvalonDock: the root of the layout model (the root panel and the hidden anchorables).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xceed.Wpf.AvalonDock.Layout
{
    /// <summary>
    /// Holds <see cref="RootPanel"/> and the <see cref="Hidden"/> anchorables, and tells its docking
    /// manager when the layout changes.
    /// </summary>
    public class LayoutRoot : LayoutElement, ILayoutContainer
    {
        private LayoutPanel rootPanel;

        public LayoutRoot()
        {
            Hidden = new ObservableCollection<LayoutAnchorable>();
            Hidden.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                {
                    foreach (LayoutAnchorable item in e.OldItems)
                    {
                        if (item.Parent == this)
                        {
                            item.Parent = null;
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (LayoutAnchorable item in e.NewItems)
                    {
                        // As with the groups, AvalonDock first takes a newly hidden anchorable out
                        // of its former container, while this stub only sets Parent.
                        item.Parent = this;
                    }
                }

                OnLayoutChanged();
            };
            RootPanel = new LayoutPanel();
        }

        public LayoutPanel RootPanel
        {
            get => rootPanel;
            set
            {
                if (rootPanel != null && rootPanel.Parent == this)
                {
                    rootPanel.Parent = null;
                }

                rootPanel = value;
                if (rootPanel != null)
                {
                    rootPanel.Parent = this;
                }

                OnLayoutChanged();
            }
        }

        /// <summary>Anchorables taken out of view but kept in the layout.</summary>
        public ObservableCollection<LayoutAnchorable> Hidden { get; }

        IEnumerable<ILayoutElement> ILayoutContainer.Children
        {
            get
            {
                if (rootPanel != null)
                {
                    yield return rootPanel;
                }

                foreach (var anchorable in Hidden)
                {
                    yield return anchorable;
                }
            }
        }

        internal DockingManager Manager { get; set; }

        public void RemoveChild(ILayoutElement element)
        {
            if (element == rootPanel)
            {
                RootPanel = null;
            }
            else if (element is LayoutAnchorable anchorable)
            {
                Hidden.Remove(anchorable);
            }
        }

        internal void OnLayoutChanged()
        {
            Manager?.OnLayoutChanged();
        }

        internal void OnContentActivated(LayoutContent content)
        {
            Manager?.OnContentActivated(content);
        }
    }
}
