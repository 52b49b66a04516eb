using System.Linq;
using System.Windows.Controls;

namespace ElleVo.Common.ViewModel
{
    /// <summary>
    ///     A view model for a TreeViewItem in the Navigation Tree. 
    ///     Child-classes may override the ContextMenu, which will be displayed when the user right clicks on an item. 
    ///     Child-classes may override the ContentVM, which will updated the display content in the content panel. The DisplayContent 
    ///     property returns the ContentVM if one exists else returns the DisplayContent of the first child node, or if no ContentVM
    ///     is found while traversing the first-child chain, null is returned.
    /// </summary>
    public class NavigationTreeViewItemViewModel : TreeViewItemViewModel
    {
        private ContextMenu contextMenu;
        private ViewModelBase contentVM;

        public NavigationTreeViewItemViewModel(NavigationTreeViewItemViewModel parent, bool lazyLoadChildren = false) : base(parent, lazyLoadChildren) { }

        /// <summary>
        /// Builds an entry with no parent, such as a root node.
        /// </summary>
        public NavigationTreeViewItemViewModel(bool lazyLoadChildren = false) : base(lazyLoadChildren) { }

        /// <summary>
        ///     The ContextMenu supplied by the view model.        
        /// </summary>
        public virtual ContextMenu ContextMenu
        {
            get
            {
                return contextMenu;
            }
            set
            {
                // Assigning the current menu again raises no PropertyChanged.
                if( value != contextMenu ) 
                {
                    contextMenu = value;
                    RaisePropertyChanged(nameof(ContextMenu));
                }                
            }
        }

        /// <summary>
        ///     An optional content VM which may be displayed if the user clicks on this TreeViewItem.   
        ///     The content VM will be shown in the content panel. 
        /// </summary>
        public virtual ViewModelBase ContentVM
        {
            get
            {
                return contentVM;
            }
            set
            {
                // Assigning the current content again raises no PropertyChanged. DisplayContent is
                // not announced here, even though its value can change.
                if( value != contentVM ) 
                {
                    contentVM = value;
                    RaisePropertyChanged(nameof(ContentVM));
                }                
            }
        }



        /// <summary>
        ///     Traverses the first children if there's no associated conent vm and tries to
        ///     find a content vm on the first-child chain.  
        /// </summary>
        public ViewModelBase DisplayContent
        {
            get
            {
                // This reads the backing field rather than the virtual ContentVM property, so an
                // override of ContentVM that never assigns the field is not seen here.
                if( this.contentVM != null )
                {
                    return this.contentVM;
                }

                //this would require that the leading children have the same type as the parent
                //but for our application, leading children are used for additional content, not
                //changing the content so this is fine for us. 
                if (Children.FirstOrDefault() is NavigationTreeViewItemViewModel first )
                    return first.DisplayContent; 

                // Reached when there are no children or the first child is not a
                // NavigationTreeViewItemViewModel. Later children are never consulted, even if
                // they hold content.
                return null;
            }
        }
    }
}
