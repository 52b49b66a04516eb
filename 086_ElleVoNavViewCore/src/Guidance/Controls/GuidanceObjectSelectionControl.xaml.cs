using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Guidance.Controls
{
    /// <summary>
    /// Interaction logic for GuidanceObjectSelectionControl.xaml
    /// </summary>
    public partial class GuidanceObjectSelectionControl : UserControl
    {
        #region Fields

        private List<GuidanceObjectTreeViewItem> guidanceObjectTreeViewItems;
        private GuidanceObjectTreeViewItem selectedGuidanceObjectTreeViewItem;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GuidanceObjectSelectionControl"/> class.
        /// </summary>
        public GuidanceObjectSelectionControl()
        {
            InitializeComponent();
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the available guidance object tree.
        /// </summary>
        /// <value>The available guidance object tree.</value>
        public IEnumerable<IGuidanceObject> GuidanceObjects
        {
            get { return (IEnumerable<IGuidanceObject>)GetValue(GuidanceObjectsProperty); }
            set { SetValue(GuidanceObjectsProperty, value); }
        }

        // Using a DependencyProperty as the backing store for GuidanceObjects.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty GuidanceObjectsProperty =
            DependencyProperty.Register("GuidanceObjects", typeof(IEnumerable<IGuidanceObject>), typeof(GuidanceObjectSelectionControl), new FrameworkPropertyMetadata(Enumerable.Empty<IGuidanceObject>(), OnGuidanceObjectsChanged));

        /// <summary>
        /// Called when guidance objects property is changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnGuidanceObjectsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as GuidanceObjectSelectionControl;
            if (control != null)
            {
                var guidanceObjects = e.NewValue as IEnumerable<IGuidanceObject>;
                if (guidanceObjects != null)
                {
                    // The hierarchy is rebuilt from scratch on each change, so any previous
                    // expansion state in the tree is lost; the current selection is re-applied.
                    var selectedGuidanceObject = control.SelectedGuidanceObject;
                    control.guidanceObjectTreeViewItems = new List<GuidanceObjectTreeViewItem>(
                        HierarchyBuilder.BuildHierarchy(guidanceObjects)
                    );
                    control.treeView.ItemsSource = control.guidanceObjectTreeViewItems;
                    OnSelectedGuidanceObjectChanged(control, new DependencyPropertyChangedEventArgs(SelectedGuidanceObjectProperty, null, selectedGuidanceObject));
                }
                else
                {
                    // A null value clears the tree; the selected object is left as it is.
                    control.treeView.ItemsSource = null;
                    control.guidanceObjectTreeViewItems = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the currently selected guidance object.
        /// </summary>
        /// <value>The guidance object.</value>
        public IGuidanceObject SelectedGuidanceObject
        {
            get { return (IGuidanceObject)GetValue(SelectedGuidanceObjectProperty); }
            set { SetValue(SelectedGuidanceObjectProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SelectedGuidanceObject.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedGuidanceObjectProperty =
            DependencyProperty.Register("SelectedGuidanceObject", typeof(IGuidanceObject), typeof(GuidanceObjectSelectionControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedGuidanceObjectChanged));

        /// <summary>
        /// Called when selected guidance object changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnSelectedGuidanceObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as GuidanceObjectSelectionControl;
            // Without a built tree nothing is updated, not even the button text; a selection set
            // before GuidanceObjects is applied when the tree is built.
            if (control != null &&
                control.guidanceObjectTreeViewItems != null)
            {
                var guidanceObject = e.NewValue as IGuidanceObject;
                // A null selection shows an empty button but leaves the tree's current selection
                // in place.
                control.splitButton.Content = (guidanceObject != null) ? guidanceObject.Path : string.Empty;
                if (guidanceObject != null)
                {
                    var currentSelectedItem = control.treeView.SelectedItem as GuidanceObjectTreeViewItem;
                    if (currentSelectedItem == null ||
                        currentSelectedItem.GuidanceObject != guidanceObject)
                    {
                        var rootGuidanceObject = guidanceObject.Root;

                        // The search starts from the object's Root, so an object whose root is not
                        // among the top-level items is never selected in the tree, although the
                        // button still shows its path.
                        var rootItem = control.guidanceObjectTreeViewItems.FirstOrDefault(i => i.GuidanceObject == rootGuidanceObject);
                        if (rootItem != null)
                        {
                            var item = rootItem.All.FirstOrDefault(i => i.GuidanceObject == guidanceObject);
                            if (item != null)
                            {
                                control.selectedGuidanceObjectTreeViewItem = item;
                                item.IsSelected = true;
                                // Setting these flags works through the two-way IsSelected and
                                // IsExpanded bindings in the item container style.
                                item.IsExpanded = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the SelectedItemChanged event of the treeView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedPropertyChangedEventArgs{System.Object}"/> instance containing the event data.</param>
        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var guidanceObjectNode = e.NewValue as GuidanceObjectTreeViewItem;
            if (guidanceObjectNode != null)
            {
                // Items that are not selectable leave SelectedGuidanceObject unchanged, so the
                // button keeps showing the previous path.
                if (!guidanceObjectNode.IsSelectable)
                {
                    return;
                }

                // Writing the property from the tree re-enters OnSelectedGuidanceObjectChanged;
                // there the tree's selected item already matches, so the search and re-selection
                // are skipped and only the button text updates.
                SetValue(SelectedGuidanceObjectProperty, guidanceObjectNode.GuidanceObject);
                // The drop-down closes only when the user picks an item other than the one last
                // set from outside. Selecting an item programmatically also raises this event, and
                // closing then would shut the drop-down on the user.
                if (guidanceObjectNode != selectedGuidanceObjectTreeViewItem)
                {
                    splitButton.IsOpen = false;
                }
            }
            else
            {
                // A cleared tree selection, for example after ItemsSource is replaced, also clears
                // SelectedGuidanceObject.
                SetValue(SelectedGuidanceObjectProperty, null);
            }
        }

        #endregion // Properties
    }
}
