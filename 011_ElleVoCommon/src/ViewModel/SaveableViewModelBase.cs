/*
 * Abstract base that leaves Save and Revert to subclasses and allows saving by default.
 */
namespace ElleVo.Common.ViewModel
{
    public abstract class SaveableViewModelBase : ViewModelBase, ISaveable
    {
        #region ISaveable Members

        public abstract void Save();

        public abstract void Revert();
        #endregion

        public virtual bool CanSave => true;
    }
}
