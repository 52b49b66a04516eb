/*
 * A user control with no logic of its own; the constructor loads its XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts
{
	public partial class PitchRollVisualizationView : UserControl
	{
		public PitchRollVisualizationView()
		{
			InitializeComponent();
		}
	}
}
