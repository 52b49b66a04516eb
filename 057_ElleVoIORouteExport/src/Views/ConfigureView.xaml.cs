using System.Windows.Controls;

namespace ElleVo.IO.RouteExport.Views
{
	public partial class ConfigureView : UserControl
	{
		/// <summary>
		/// InitializeComponent builds the markup; this view adds no code of its own.
		/// </summary>
		public ConfigureView()
		{
			InitializeComponent();
		}
	}
}
