using System.Windows.Controls;

namespace ElleVo.Guidance.Views
{
	/// <summary>
	/// Interaction logic for ConfigureLine3DToLine3DGuidanceView.xaml
	/// </summary>
	public partial class ConfigureLine3DToLine3DGuidanceView : UserControl
	{
		/// <summary>
		/// The markup in the paired XAML file is built by InitializeComponent, so it must run
		/// before anything touches named elements.
		/// </summary>
		public ConfigureLine3DToLine3DGuidanceView()
		{
			InitializeComponent();
		}
	}
}
