/*
 * Edits the CrdReports list of a NasnetConfig. It keeps one ReceiveReportConfigViewModel in
 * ReceiveReports for each entry, in the same order. Add and Remove change the config list and the
 * view-model list together so the two stay matched. The AddRemoveButtonsViewModel receives this
 * object as its IAddRemove target. The config passed in is the working copy owned by
 * ConfigureViewModel, so edits reach the device only when that dialog saves.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.Nasnet.Models;
using System.Collections.Generic;

namespace ElleVo.IO.Nasnet.ViewModels
{
    class ConfigureCrdReportsViewModel : Screen, IAddRemove
    {
        private NasnetConfig config;
        public ConfigureCrdReportsViewModel(NasnetConfig config)
        {
            this.config = config;
            AddRemoveButtonsViewModel =
                new AddRemoveButtonsViewModel(AddRemoveButtons.AddRemove, this);

            ReceiveReports = new BindableCollection<ReceiveReportConfigViewModel>();

            foreach(ReceiveReportConfig report in config.CrdReports)
            {
                ReceiveReports.Add(new ReceiveReportConfigViewModel(report));
            }
        }

        public BindableCollection<ReceiveReportConfigViewModel> ReceiveReports { get;}

        private ReceiveReportConfigViewModel _selectedReport;

        public ReceiveReportConfigViewModel SelectedReport
        {
            get { return _selectedReport; }
            set
            {
                if (Equals(value, _selectedReport)) return;
                _selectedReport = value;
                NotifyOfPropertyChange();
            }
        }

        public bool CanRemove()
        {
            return SelectedReport != null;
        }

        public void Remove()
        {
            // Removes by the ReceiveReportConfig the selected view model wraps, then removes the
            // view model. SelectedReport must be non-null, which CanRemove checks.
            config.CrdReports.Remove(SelectedReport.Config);
            ReceiveReports.Remove(SelectedReport);
        }

        public bool CanAdd()
        {
            return true;
        }

        public void Add()
        {
            // New CRD entries start with the descriptor "CR_"; the other fields keep their
            // defaults.
            ReceiveReportConfig report = new ReceiveReportConfig() { Descriptor = "CR_" };
            config.CrdReports.Add(report);
            ReceiveReportConfigViewModel viewModel = new ReceiveReportConfigViewModel(report);
            ReceiveReports.Add(viewModel);
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; }
    }
}
