using Caliburn.Micro;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Reports.ViewModels
{
    /// <summary>
    /// One report that a part has registered (ControlServiceLocator, INavViewReportCreator), with
    /// the user's choice whether it goes into the consolidated report.
    /// </summary>
    public class ReportSelectionViewModel : PropertyChangedBase
    {
        private bool isSelected;

        public ReportSelectionViewModel(INavViewReportCreator creator)
        {
            Creator = creator;
        }

        public INavViewReportCreator Creator { get; }

        public string Name => Creator.Name;

        public string Description => Creator.Description;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                    return;

                isSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }
    }
}
