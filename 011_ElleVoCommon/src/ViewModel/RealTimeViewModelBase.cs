/*
 * Abstract base for view models that refresh on a timer: selecting the view model starts updates
 * and deselecting it stops them, while subclasses supply Start, Stop and UpdateData.
 */
namespace ElleVo.Common.ViewModel
{
    public abstract class RealTimeViewModelBase : ViewModelBase
    {
        protected RealTimeViewModelBase()
        {

        }
        #region Start | Stop

        public abstract void Stop();

        public abstract void Start();

        public abstract void Start(int interval);
        #endregion

        #region UpdateData
        protected abstract void UpdateData();
        #endregion

        #region IsSelected

        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Start or Stop runs only on an actual change, so assigning the same value twice
                // does not restart updates; OnIsSelected is called after Start or Stop.
                if (value != isSelected)
                {
                    isSelected = value;
                    if (isSelected)
                    {
                        Start();
                    }
                    else
                    {
                        Stop();
                    }

                    OnIsSelected(isSelected);
                }
            }
        }

        protected virtual void OnIsSelected(bool isSelected)
        {

        }

        #endregion

        /// <summary>
        /// Refresh period in milliseconds; it stays 1000 unless a constructor or Start(int) changes
        /// it.
        /// </summary>
        protected int UpdateInterval = 1000;

    }

}
