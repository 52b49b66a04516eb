/*
 * Device view model for a Lodestar: it supplies two status pages, a text view of the I/O data
 * transport and a view of the data source, and opens the configuration dialog as a fixed-size tool
 * window.
 */
using System.Collections.Generic;
using System.Windows;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
		private Lodestar lodestar;

        public MainViewModel( Lodestar lodestar ) : base( lodestar )
        {
            this.lodestar = lodestar;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
                {
                    new StreamDataTransportViewModel( lodestar.IoStrategy.DataTransport ) { DataEncoding = DataEncoding.Text }
                    , new DataSourceViewModel( lodestar.DataSource )
                };
        }

	    public override void ConfigureDeviceSettings()
	    {
		  	// With no device there is nothing to configure, so no dialog opens.
		  	if(lodestar == null)
		  	{
			  	return;
		  	}

		    var vm = new ConfigureLodestarViewModel(lodestar);
		    // These window settings give a tool-window style, no taskbar entry, no resizing and a
		    // size that fits the content.
		    DialogHelper.ShowDialog( vm, settings: new System.Collections.Generic.Dictionary<string, object>()
			{
				{"WindowStyle", WindowStyle.ToolWindow},
				{"ShowInTaskbar", false},
				{"ResizeMode", ResizeMode.NoResize},
				{"SizeToContent", SizeToContent.WidthAndHeight}
			});
	    }
    }
}
