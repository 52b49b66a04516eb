/*
 * Exposes one receive report config for editing. Setting Descriptor writes straight into that
 * config object, so anything holding the same instance sees the new name.
 */
using Caliburn.Micro;
using ElleVo.IO.Nasnet.Models;
using System;

namespace ElleVo.IO.Nasnet.ViewModels
{
	internal class ReceiveReportConfigViewModel : Screen
	{
		#region Constructor

		public ReceiveReportConfigViewModel(ReceiveReportConfig config)
		{
			Config = config;
		}

		#endregion

		#region Properties

		public ReceiveReportConfig Config { get; }

		public Guid Id => Config.Id;

		public string Descriptor
		{
			get => Config.Descriptor;
			set
			{
				Config.Descriptor = value;
				NotifyOfPropertyChange(() => Descriptor);
			}
		}
		#endregion
	}
}
