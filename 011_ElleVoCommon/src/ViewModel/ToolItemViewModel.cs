/*
 * Docking tool view model that holds a tool's default dock side, its docking group and whether it
 * starts auto-hidden; each property raises a change notification only when its value actually
 * changes.
 */
using ElleVo.Common.Commands;
using System.Windows.Controls;

namespace ElleVo.Common.ViewModel
{
    public class ToolItemViewModel : DockingItemViewModelBase
    {
        /// <summary>
        /// Null means no default side has been assigned.
        /// </summary>
        private Dock? defaultDock;
        private string dockGroup;
        private bool isInitiallyAutoHidden;

        /// <summary>
        /// Default docked position for the tool
        /// </summary>
        public Dock? DefaultDock
        {
            get { return defaultDock; }
            set
            {
                // Nullable comparison, so switching between null and a side, or between two sides,
                // counts as a change.
                if (defaultDock != value)
                {
                    defaultDock = value;
                    OnPropertyChanged("DefaultDock");
                }
            }
        }

        /// <summary>
        /// Docking group for multiple tool contents
        /// </summary>
        public string DockGroup
        {
            get { return dockGroup; }
            set
            {
                // String equality is by value, so assigning an equal string raises no change.
                if (dockGroup != value)
                {
                    dockGroup = value;
                    OnPropertyChanged("DockGroup");
                }
            }
        }

        /// <summary>
        /// Show starting as auto-hidden
        /// </summary>
        public bool IsInitiallyAutoHidden
        {
            get { return isInitiallyAutoHidden; }
            set
            {
                if (isInitiallyAutoHidden != value)
                {
                    isInitiallyAutoHidden = value;
                    OnPropertyChanged("IsInitiallyAutoHidden");
                }
            }
        }
    }
}
