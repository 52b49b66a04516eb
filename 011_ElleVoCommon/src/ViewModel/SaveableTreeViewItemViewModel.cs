/*
 * Abstract tree node view model that adds saving: subclasses supply Save and CanSave, and may
 * override Revert, which does nothing by default.
 */
namespace ElleVo.Common.ViewModel
{
    public abstract class SaveableTreeViewItemViewModel : TreeViewItemViewModel,ISaveable
    {
        public abstract void Save();
        public abstract bool CanSave { get; }

        protected SaveableTreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren) : base(parent, lazyLoadChildren)
        {
        }

        public virtual void Revert()
        {
            
        }
    }
}
