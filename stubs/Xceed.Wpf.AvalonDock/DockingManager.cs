// Stand-in for Xceed.Wpf.AvalonDock: the docking manager, a plain layout host showing its layout's contents as tabs.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock
{
    /// <summary>
    /// Holds a <see cref="Layout"/> model and shows every content of it that is not hidden as a tab
    /// (no docking, floating or splitting in this stand-in). The items of
    /// <see cref="AnchorablesSource"/> become anchorables of the layout and follow the source's
    /// changes; <see cref="ActiveContent"/> is the content of the selected tab.
    /// </summary>
    public class DockingManager : Control
    {
        public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register(
            nameof(Layout), typeof(LayoutRoot), typeof(DockingManager), new FrameworkPropertyMetadata(null, OnLayoutPropertyChanged));

        public static readonly DependencyProperty AnchorablesSourceProperty = DependencyProperty.Register(
            nameof(AnchorablesSource), typeof(IEnumerable), typeof(DockingManager), new FrameworkPropertyMetadata(null, OnAnchorablesSourceChanged));

        public static readonly DependencyProperty ActiveContentProperty = DependencyProperty.Register(
            nameof(ActiveContent), typeof(object), typeof(DockingManager),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnActiveContentChanged));

        public static readonly DependencyProperty LayoutItemTemplateProperty = DependencyProperty.Register(
            nameof(LayoutItemTemplate), typeof(DataTemplate), typeof(DockingManager), new FrameworkPropertyMetadata(null, OnLayoutItemTemplateChanged));

        private readonly TabControl host;
        private bool refreshing;
        private bool activating;

        public DockingManager()
        {
            // The whole view is this one TabControl, built here as the only visual child rather
            // than taken from a control template; AvalonDock instead draws its layout through its
            // template as docked panes, splitters, auto-hide sides and floating windows, none of
            // which exist in this stub.
            host = new TabControl();
            host.SelectionChanged += OnTabSelectionChanged;
            AddVisualChild(host);
            AddLogicalChild(host);
            Layout = new LayoutRoot();
        }

        /// <summary>The layout model: panes, their contents and the hidden anchorables.</summary>
        public LayoutRoot Layout
        {
            get => (LayoutRoot)GetValue(LayoutProperty);
            set => SetValue(LayoutProperty, value);
        }

        /// <summary>Objects shown as anchorables (tool panes), one each.</summary>
        public IEnumerable AnchorablesSource
        {
            get => (IEnumerable)GetValue(AnchorablesSourceProperty);
            set => SetValue(AnchorablesSourceProperty, value);
        }

        /// <summary>The content object of the active pane.</summary>
        public object ActiveContent
        {
            get => GetValue(ActiveContentProperty);
            set => SetValue(ActiveContentProperty, value);
        }

        /// <summary>The template each pane's content object is shown with.</summary>
        public DataTemplate LayoutItemTemplate
        {
            get => (DataTemplate)GetValue(LayoutItemTemplateProperty);
            set => SetValue(LayoutItemTemplateProperty, value);
        }

        /// <summary>While true (during layout deserialisation), source changes are not put into the layout.</summary>
        internal bool SuspendAnchorablesSourceBinding { get; set; }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => host;

        protected override Size MeasureOverride(Size constraint)
        {
            host.Measure(constraint);
            return host.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            host.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        /// <summary>Puts every source item missing from the layout into it and shows the layout again.</summary>
        internal void AttachAnchorablesSource()
        {
            if (AnchorablesSource != null && Layout != null)
            {
                foreach (var item in AnchorablesSource.Cast<object>().ToArray())
                {
                    AddAnchorable(item);
                }
            }

            OnLayoutChanged();
        }

        internal void OnLayoutChanged()
        {
            if (refreshing)
            {
                return;
            }

            refreshing = true;
            try
            {
                foreach (TabItem old in host.Items)
                {
                    old.Content = null;
                }

                host.Items.Clear();
                var layout = Layout;
                if (layout == null)
                {
                    return;
                }

                TabItem selected = null;
                foreach (var content in VisibleContents(layout))
                {
                    var tab = new TabItem
                    {
                        Header = content.Title ?? content.ContentId ?? content.Content,
                        Content = content.Content,
                        ContentTemplate = LayoutItemTemplate,
                        Tag = content,
                    };
                    host.Items.Add(tab);
                    if (content.IsActive || (selected == null && content.IsSelected))
                    {
                        selected = tab;
                    }
                }

                host.SelectedItem = selected ?? (host.Items.Count > 0 ? host.Items[0] : null);
            }
            finally
            {
                refreshing = false;
            }
        }

        internal void OnContentActivated(LayoutContent content)
        {
            if (activating)
            {
                return;
            }

            activating = true;
            try
            {
                foreach (var other in Layout.Descendents().OfType<LayoutContent>())
                {
                    if (other != content)
                    {
                        other.IsActive = false;
                    }
                }

                ActiveContent = content.Content;
                var tab = host.Items.OfType<TabItem>().FirstOrDefault(t => t.Tag == content);
                if (tab != null)
                {
                    host.SelectedItem = tab;
                }
            }
            finally
            {
                activating = false;
            }
        }

        /// <summary>
        /// Only contents beneath RootPanel get a tab, so hidden anchorables stay unseen as in
        /// AvalonDock, but so do the contents of floating windows and auto-hide sides, which
        /// AvalonDock does show.
        /// </summary>
        private static IEnumerable<LayoutContent> VisibleContents(LayoutRoot layout)
        {
            return layout.RootPanel == null
                ? Enumerable.Empty<LayoutContent>()
                : layout.RootPanel.Descendents().OfType<LayoutContent>();
        }

        private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = (DockingManager)d;
            if (e.OldValue is LayoutRoot oldLayout && oldLayout.Manager == manager)
            {
                oldLayout.Manager = null;
            }

            if (e.NewValue is LayoutRoot newLayout)
            {
                newLayout.Manager = manager;
            }

            if (!manager.SuspendAnchorablesSourceBinding)
            {
                manager.AttachAnchorablesSource();
            }
            else
            {
                manager.OnLayoutChanged();
            }

            var active = e.NewValue is LayoutRoot layout ? layout.Descendents().OfType<LayoutContent>().FirstOrDefault(c => c.IsActive) : null;
            if (active != null)
            {
                manager.OnContentActivated(active);
            }
        }

        private static void OnAnchorablesSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = (DockingManager)d;
            if (e.OldValue is INotifyCollectionChanged oldNotify)
            {
                oldNotify.CollectionChanged -= manager.OnAnchorablesSourceCollectionChanged;
            }

            if (e.OldValue is IEnumerable oldItems)
            {
                foreach (var item in oldItems.Cast<object>().ToArray())
                {
                    manager.RemoveAnchorable(item);
                }
            }

            if (e.NewValue is INotifyCollectionChanged newNotify)
            {
                newNotify.CollectionChanged += manager.OnAnchorablesSourceCollectionChanged;
            }

            manager.AttachAnchorablesSource();
        }

        private static void OnActiveContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = (DockingManager)d;
            if (manager.activating || manager.Layout == null || e.NewValue == null)
            {
                return;
            }

            var content = manager.Layout.Descendents().OfType<LayoutContent>().FirstOrDefault(c => Equals(c.Content, e.NewValue));
            if (content != null)
            {
                content.IsActive = true;
            }
        }

        private static void OnLayoutItemTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DockingManager)d).OnLayoutChanged();
        }

        private void OnAnchorablesSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (SuspendAnchorablesSourceBinding || Layout == null)
            {
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Anchorables whose object left the source go; objects new to the layout come in.
                var items = AnchorablesSource?.Cast<object>().ToList() ?? new List<object>();
                foreach (var anchorable in Layout.Descendents().OfType<LayoutAnchorable>().ToArray())
                {
                    if (anchorable.Content != null && !items.Contains(anchorable.Content))
                    {
                        anchorable.Parent?.RemoveChild(anchorable);
                    }
                }
            }
            else if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    RemoveAnchorable(item);
                }
            }

            AttachAnchorablesSource();
        }

        private void AddAnchorable(object item)
        {
            var layout = Layout;
            if (layout.Descendents().OfType<LayoutAnchorable>().Any(a => Equals(a.Content, item)))
            {
                return;
            }

            // New anchorables always go into the first anchorable pane, or into a new one added to
            // RootPanel; AvalonDock first lets its LayoutUpdateStrategy place them, which this
            // stub does not offer.
            var pane = layout.Descendents().OfType<LayoutAnchorablePane>().FirstOrDefault();
            if (pane == null)
            {
                if (layout.RootPanel == null)
                {
                    layout.RootPanel = new LayoutPanel();
                }

                pane = new LayoutAnchorablePane();
                layout.RootPanel.Children.Add(pane);
            }

            pane.Children.Add(new LayoutAnchorable { Content = item });
        }

        private void RemoveAnchorable(object item)
        {
            if (Layout == null)
            {
                return;
            }

            foreach (var anchorable in Layout.Descendents().OfType<LayoutAnchorable>().Where(a => Equals(a.Content, item)).ToArray())
            {
                anchorable.Parent?.RemoveChild(anchorable);
            }
        }

        private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (refreshing || !ReferenceEquals(e.OriginalSource, host))
            {
                return;
            }

            if (host.SelectedItem is TabItem tab && tab.Tag is LayoutContent content)
            {
                content.IsActive = true;
            }
        }
    }
}
