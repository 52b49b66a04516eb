/*
 * Device view model whose status pages show the stream transport and the device's data source
 * tree.
 */
using System.Collections.Generic;
using System.Diagnostics;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.Dams.ViewModels;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Dams.ViewModels
{
	internal class MainViewModel : DeviceViewModel
	{
		private readonly DamsInput damsInput;

		public MainViewModel(DamsInput damsInput)
			: base( damsInput )
		{
			this.damsInput = damsInput;
		}

		protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
		{
			return new RealTimeViewModelBase[]
			{
				new StreamDataTransportViewModel(damsInput.IoStrategy.DataTransport),
				new DataSourceViewModel(damsInput.DataSource),
			};
		}

		/// <summary>
		/// Changes are saved only when the dialog returns true. Cancel or a null result discards
		/// them. Any exception is written to Trace.
		/// </summary>
		public override void ConfigureDeviceSettings()
		{
			try
			{
				var configureViewmodel = new ConfigureDamsInputViewModel( damsInput );
				if ( DialogHelper.ShowDialog( configureViewmodel ) == true )
				{
					// This hands the dialog's config object to the device as the new live config.
					configureViewmodel.SaveChanges();
				}
			}
			catch ( System.Exception ex )
			{
				Trace.WriteLine( "Error configuring dams input", ex.ToString() );
			}
		}
	}
}
