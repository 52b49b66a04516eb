using System.Windows;

namespace ElleVo.IO.ImcaTelemetry.Views
{
	/// <summary>
	/// Interaction logic for Dictionary.xaml
	/// </summary>
	public partial class Dictionary : ResourceDictionary
	{
		/// <summary>
		/// Loads the resources declared in the matching XAML.
		/// </summary>
		public Dictionary()
		{
			InitializeComponent();
		}
	}  // class Dictionary
}
