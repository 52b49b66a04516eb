/*
 * Abstract base for configuration pages shown as saveable screens, leaving SaveChanges and
 * RevertChanges to each subclass. It tracks a description, whether the page is current and whether
 * it is read-only, raising change notifications only when a value actually changes.
 */
namespace ElleVo.Framework.ViewModels
{
    public abstract class ConfigurationPageViewModelBase : SaveableScreen
    {
        private bool isCurrentPage;
        private bool isReadOnly;

        public abstract override void SaveChanges();
        public abstract override void RevertChanges();

        /// <summary>
        /// Dialog buttons default to OK and Cancel and are passed on to the base screen.
        /// </summary>
        protected ConfigurationPageViewModelBase(DialogButtons dialogButtons = DialogButtons.OKCancel)
            : base(dialogButtons)
        {
        }

        private string discription;
        public virtual string Description
        {
            get { return discription; }
            set
            {
                if (discription != value)
                {
                    discription = value;
                    NotifyOfPropertyChange(() => Description);
                }
            }
        }

        public bool IsCurrentPage
        {
            get { return isCurrentPage; }
            set
            {
                if (value == isCurrentPage)
                {
                    return;
                }

                isCurrentPage = value;
                NotifyOfPropertyChange(() => IsCurrentPage);
            }
        }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                if (value != isReadOnly)
                {
                    isReadOnly = value;
                    NotifyOfPropertyChange(() => IsReadOnly);
                    // IsEnabled is derived from isReadOnly and has no setter, so its notification
                    // must be raised here for bindings to refresh.
                    NotifyOfPropertyChange(() => IsEnabled);
                }
            }
        }

        public bool IsEnabled
        {
            get { return !isReadOnly; }
        }

        /// <summary>
        /// Reports changes unconditionally, whatever has been edited.
        /// </summary>
        public override bool HasChanges()
        {
            return true;
        }
    }
}
