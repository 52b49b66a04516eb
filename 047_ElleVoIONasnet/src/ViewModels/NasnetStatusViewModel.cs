/*
 * Keeps one status view for each POS and CRD report of the Nasnet decode strategy. On each
 * periodic update it creates views for new reports and refreshes existing ones. Views are matched
 * to reports by descriptor. They are removed only when the decode strategy's config changes or
 * this view is disposed, and either event clears both lists.
 */
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using System;
using System.Linq;

namespace ElleVo.IO.Nasnet.ViewModels
{
	internal class NasnetStatusViewModel : RealTimeUIViewModelBase
	{
		#region Constructor

		public NasnetStatusViewModel(Nasnet nasnet)
		{
			this.PosReports = new BindableCollection<PosReportStatusViewModel>();
			this.CrdReports = new BindableCollection<CrdReportStatusViewModel>();

			UpdateInterval = 1000;

			DisplayName = ShortName = "NASNET Status";

			_nasnet = nasnet;
			_nasnet.DecodeStrategy.ConfigChanged += DecodeStrategy_ConfigChanged;
		}
		#endregion

		#region Overrides of ViewModelBase

		protected override void OnDispose()
		{
			ClearReports();
			base.OnDispose();
		}

		#endregion
		#region Event Handlers

		private void DecodeStrategy_ConfigChanged(object sender, EventArgs e)
		{
			ClearReports();
		}

		private void ClearReports()
		{
			// While the lists are being emptied, this flag makes UpdateData skip its work.
			paused = true;
			PosReports.Clear();
			// CRD views are disposed before the list is cleared so that their background channel
			// readers stop; the loop runs over a copy of the collection.
			foreach (var crdReport in CrdReports.ToArray())
			{
				crdReport.Dispose();
			}
			CrdReports.Clear();
			paused = false;
		}

		#endregion

		public BindableCollection<PosReportStatusViewModel> PosReports { get; }
		public BindableCollection<CrdReportStatusViewModel> CrdReports { get; }

		protected override void UpdateData()
		{
			if (paused)
				return;

			// A newly created view is filled by its own constructor, so only views that already
			// existed get Update here.
			foreach (var posReport in _nasnet.DecodeStrategy.PosReports)
			{
				var vm = PosReports.FirstOrDefault(r => r.ObjectId == posReport.Descriptor);
				if (vm == null)
				{
					vm = new PosReportStatusViewModel(posReport);
					PosReports.Add(vm);
				}
				else
				{
					vm.Update(posReport);
				}
			}

			foreach (var crdReport in _nasnet.DecodeStrategy.CrdReports)
			{
				var vm = CrdReports.FirstOrDefault(r => r.StationId == crdReport.Descriptor);
				if (vm == null)
				{
					vm = new CrdReportStatusViewModel(crdReport);
					CrdReports.Add(vm);
				}
				else
				{
					vm.Update();
				}
			}
		}


		private Nasnet _nasnet;
		private bool paused;
	}
}
