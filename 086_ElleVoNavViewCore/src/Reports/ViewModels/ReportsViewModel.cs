using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Reports;
using ElleVo.Framework;

namespace ElleVo.NavViewCore.Reports.ViewModels
{
    /// <summary>
    /// The system report dialog: lists the reports registered by the parts and builds one
    /// consolidated report from those the user selects.
    /// </summary>
    public class ReportsViewModel : WindowBase
    {
        private string reportName;

        public ReportsViewModel()
        {
            this.DisplayName = @"Reports";
            Reports = new BindableCollection<ReportSelectionViewModel>(
                ControlServiceLocator.Instance.GetServices<INavViewReportCreator>().Select(creator => new ReportSelectionViewModel(creator)));

            foreach (var report in Reports)
            {
                report.PropertyChanged += OnReportPropertyChanged;
            }
        }

        public BindableCollection<ReportSelectionViewModel> Reports { get; }

        /// <summary>
        /// Title of the consolidated report; ReportHelper uses its default title when empty.
        /// </summary>
        public string ReportName
        {
            get { return reportName; }
            set
            {
                if (reportName == value)
                    return;

                reportName = value;
                NotifyOfPropertyChange(() => ReportName);
            }
        }

        /// <summary>
        /// A report needs at least one selected part report.
        /// </summary>
        public bool CanCreateReport => Reports.Any(report => report.IsSelected);

        public void CreateReport()
        {
            var selected = Reports.Where(report => report.IsSelected).Select(report => report.Creator).ToList();
            if (selected.Count == 0)
                return;

            ReportHelper.CreateReport(selected, ReportName);
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }

        private void OnReportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ReportSelectionViewModel.IsSelected))
            {
                NotifyOfPropertyChange(() => CanCreateReport);
            }
        }
    }
}
