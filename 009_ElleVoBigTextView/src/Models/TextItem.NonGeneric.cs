/*
 * TextItem wraps a domain IUniqueName as a bindable node in a tree of display items, holding
 * parent and child links, display state and formatting choices that raise change notifications.
 * Path is built lazily by walking the Parent chain and is cached until ResetPath clears it. When
 * the wrapped item reports a configuration change, the node re-raises Name and clears the cached
 * path of itself and every descendant. Cleanup walks the tree, unsubscribing from the wrapped item
 * before recursing into children and then emptying the child list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Windows.Media;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using System.Windows.Media.Animation;
using System.Windows;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;

namespace ElleVo.BigTextView.Models
{
    public class TextItem : BindableObject
    {
        public bool AllowFormatOverride { get; set; } = true;
        /// <summary>
        /// Joins ancestor names in Path, so a node "Leaf" under "Mid" under "Root" yields
        /// "Root/Mid/Leaf".
        /// </summary>
        public const char SeparatorChar = '/';

        #region Local Fields

        private List<TextItem> children;
        /// <summary>
        /// Cached full path; an empty or null value means Path must rebuild it on the next read.
        /// </summary>
        private string path;
        private bool isStale;
        private DataStatus status;
        private string displayValue;
        private SolidColorBrush foreground;
        private SolidColorBrush background;
        private double? fontSize;
        private bool? isFlashing;

        #endregion Local Fields

        #region Constructor

        /// <summary>
        /// Throws on a null item, subscribes to ConfigChanged when the item supports it, and
        /// captures the dispatcher of the constructing thread.
        /// </summary>
        public TextItem(IUniqueName item)
        {
            if (item == null)
            {
                throw new ArgumentNullException();
            }

            Item = item;
            this.children = new List<TextItem>();

            if (item is IConfigChanged configChanged)
            {
                configChanged.ConfigChanged += OnConfigChanged;
            }

            this.Dispatcher = Dispatcher.CurrentDispatcher;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Domain Item that this UI Item is exposing on UI
        /// </summary>
        public IUniqueName Item { get; protected set; }

        public Guid Id => Item.Id;

        /// <summary>
        /// Friendly readable name
        /// </summary>
        public virtual string Name
        {
            get { return Item.Name; }
            // The assigned value is discarded because the name always comes from Item; the setter
            // only notifies bindings and clears this node's cached path, not those of descendants.
            set
            {
                RaisePropertyChanged(nameof(Name));
                path = string.Empty;
            }
        }

        /// <summary>
        /// Friendly description
        /// </summary>
        public virtual string Description
        {
            get { return Item.Description; }
            set { RaisePropertyChanged(nameof(Description)); }
        }

        public bool IsTemplateable { get; set; }

        /// <summary>
        /// Friendly name with type, length, etc for example. Used to display in template editor.
        /// </summary>
        public virtual string DisplayName => "TextItem";

        /// <summary>
        /// Full path
        /// </summary>
        public string Path
        {
            get
            {
                // Rebuilds by prefixing each ancestor's name in turn: for "Leaf" under "Mid" under
                // "Root" the loop gives "Mid/Leaf", then "Root/Mid/Leaf".
                if (string.IsNullOrEmpty(path))
                {
                    path = this.Name;

                    for (var p = Parent; p != null; p = p.Parent)
                    {
                        path = string.Format("{0}{1}{2}", p.Name, SeparatorChar, path);
                    }
                }

                return path;
            }
        }

        /// <summary>
        /// Reset the path, any paths for this item or any descendent will need to be recalculated. 
        /// </summary>
        public void ResetPath()
        {
            // Clears only this node's cache; callers that rename an ancestor must reset each
            // descendant, as OnConfigChanged does through All.
            this.path = string.Empty;
            RaisePropertyChanged(nameof(this.Path));
        }

        /// <summary>
        /// Parent of this item
        /// </summary>
        public TextItem Parent { get; internal set; }

        /// <summary>
        /// Direct child items of this item
        /// </summary>
        public IEnumerable<TextItem> Children => children;

        /// <summary>
        /// Direct child items of this item, sorted
        /// </summary>
        public virtual IEnumerable<TextItem> SortedChildren => this.Children;

        /// <summary>
        /// All items hierarchically under and including this one
        /// </summary>
        public IEnumerable<TextItem> All
        {
            // Lazy depth-first pre-order walk, re-run on every enumeration; adding or removing
            // children of a visited node while enumerating makes the List enumerator throw.
            get
            {
                yield return this;
                foreach (var i in Children)
                {
                    foreach (var j in i.All)
                    {
                        yield return j;
                    }
                }
            }
        }

        /// <summary>
        /// Is this item selectable
        /// </summary>
        public bool IsSelectable { get; set; }

        public TimeSpan StaleAge { get; set; }

        public bool IsStale
        {
            get { return isStale; }
            set
            {
                // Skips notification when the value is unchanged, unlike the brush, font size and
                // flashing setters, which notify on every assignment.
                if (value != isStale)
                {
                    isStale = value;
                    RaisePropertyChanged(nameof(IsStale));
                }
            }
        }

        public DataStatus Status
        {
            get { return status; }
            set 
            { 
                if (value != status)
                {
                    status = value;
                    RaisePropertyChanged(nameof(Status));
                }
            }
        }

        public string DisplayValue
        {
            get { return displayValue; }
            set 
            {
                if (displayValue != value)
                {
                    displayValue = value;
                    RaisePropertyChanged(nameof(DisplayValue));
                }
            }
        }

        /// <summary>
        /// Derived flags with no backing field; the Foreground and Background setters raise these
        /// names so bindings on them refresh.
        /// </summary>
        public bool ForegroundIsSet => foreground != null;
        public bool BackgroundIsSet => background != null;

        public SolidColorBrush Foreground
        {
            get { return this.foreground; }
            set
            {
                foreground = value;
                RaisePropertyChanged(nameof(Foreground));
                RaisePropertyChanged(nameof(ForegroundIsSet));
            }
        }

        public SolidColorBrush Background
        {
            get { return this.background; }
            set
            {
                background = value;
                RaisePropertyChanged(nameof(Background));
                RaisePropertyChanged(nameof(BackgroundIsSet));
            }
        }

        public double? FontSize
        {
            get { return fontSize; }
            set
            {
                fontSize = value;
                RaisePropertyChanged(nameof(FontSize));
                RaisePropertyChanged(nameof(HasFontSizeValue));
            }
        }

        public bool HasFontSizeValue => this.FontSize.HasValue;

        public bool? IsFlashing
        {
            get { return isFlashing; }
            set
            {
                isFlashing = value;
                RaisePropertyChanged(nameof(IsFlashing));
                RaisePropertyChanged(nameof(HasFlashingValue));
            }
        }

        public bool HasFlashingValue => this.IsFlashing.HasValue;

        /// <summary>
        /// UI Dispatcher associated with this item
        /// </summary>
        public Dispatcher Dispatcher { get; private set; }

        #endregion Properties

        #region Methods

        public virtual Type Type => null;

        public virtual bool HasUnits => false;

        public IEnumerable<string> CustomFormats { get; set; }

        public Unit Unit { get; set; }

        public string Format { get; set; }

        public event EventHandler Removed;

        /// <summary>
        /// Copies the delegate to a local before the null check; any handler exception is
        /// discarded, and handlers later in the invocation list are then not called.
        /// </summary>
        public void NotifyRemoved()
        {
            var handler = Removed;
            if (handler != null)
            {
                try
                {
                    handler(this, EventArgs.Empty);
                }
                catch { }
            }
        }

        /// <summary>
        /// Assigning Name raises its change notification, then every node from this one down drops
        /// its cached path so each rebuilds with the new name.
        /// </summary>
        void OnConfigChanged(object sender, EventArgs e)
        {
            Name = string.Empty;

            // Reset path for all items under this item when a parent name changes
            foreach (var i in this.All)
            {
                i.ResetPath();
            }
        }

        /// <summary>
        /// Forwards up the Parent chain; at the root this base version does nothing.
        /// </summary>
        public virtual void Configure()
        {
            if (Parent != null)
            {
                Parent.Configure();
            }
        }

        /// <summary>
        /// Inherited from the nearest ancestor and empty at the root, so CanConfigure is false
        /// unless an override somewhere up the chain returns text.
        /// </summary>
        public virtual string ConfigureItemLabel
        {
            get
            {
                if (Parent != null)
                {
                    return Parent.ConfigureItemLabel;
                }
                return string.Empty;
            }
        }

        public virtual bool CanConfigure()
        {
            return !string.IsNullOrEmpty(ConfigureItemLabel);
        }

        /// <summary>
        /// The child's unique name is created within this node's Id namespace, then attached
        /// through AddItem.
        /// </summary>
        public TextItem CreateAndAddChild(string staticName, string displayName = null, string description = null)
        {
            var child = new TextItem(UniqueName.CreateForNamespace(Id, staticName, displayName, description));
            AddItem(child);
            return child;
        }

        /// <summary>
        /// Same as the non-generic overload but builds a TextItem&lt;T&gt; with the given formatter
        /// and null for the third constructor argument.
        /// </summary>
        public TextItem<T> CreateAndAddChild<T>(Func<T, string> formatter, string staticName, string displayName = null, string description = null)
        {
            var child = new TextItem<T>(UniqueName.CreateForNamespace(Id, staticName, displayName, description), formatter, null);
            AddItem(child);
            return child;
        }

        /// <summary>
        /// Sets Parent and appends without checking for duplicates or removing the item from a
        /// previous parent's list; a path cached before the move keeps its old prefix until
        /// ResetPath.
        /// </summary>
        public void AddItem(TextItem item)
        {
            item.Parent = this;
            children.Add(item);
        }

        /// <summary>
        /// Parent is cleared and Removed is raised before the list removal, even when the item was
        /// not a child; the return value is the result of List.Remove.
        /// </summary>
        public bool RemoveItem(TextItem item)
        {
            item.Parent = null;
            item.NotifyRemoved();
            return children.Remove(item);
        }

        public void RemoveAll()
        {

        }

        public virtual void UpdateDisplay(TimeSpan systemNow, TimeSpan? customTimeout = null)
        {
            return;
        }
        
        internal virtual void UpdateStaleStatus(TimeSpan systemNow, TimeSpan? customTimeout = null)
        {
            return;
        }

        /// <summary>
        /// Applies the same age to this node and every descendant through All.
        /// </summary>
        public void UpdateStaleAgeForSelfAndChildren(TimeSpan age)
        {
            foreach (var i in this.All)
            {
                i.StaleAge = age;
            }
        }

        /// <summary>
        /// A null argument writes the placeholder "--" to this node and every descendant.
        /// </summary>
        public void InvalidateSelfAndChildren(string displayValue = null)
        {
            foreach (var i in this.All)
            {
                i.DisplayValue = displayValue ?? "--";
            }
        }

        /// <summary>
        /// Order matters: OnCleanup unsubscribes this node first, then each child cleans up
        /// recursively, and only then is the list emptied; Parent links are left set and Removed is
        /// not raised.
        /// </summary>
        public void Cleanup()
        {
            OnCleanup();

            // Clean up the children
            foreach (var c in Children)
            {
                c.Cleanup();
            }
            this.children.Clear();
        }

        /// <summary>
        /// Virtual cleanup method for derived classes
        /// Called before items children items are cleaned up
        /// </summary>
        protected virtual void OnCleanup()
        {
            // Mirrors the constructor's subscription so the wrapped item no longer holds a
            // reference to this node through its event.
            if (Item is IConfigChanged configChanged)
            {
                configChanged.ConfigChanged -= OnConfigChanged;
            }
        }

        #endregion Methods
    }
}
