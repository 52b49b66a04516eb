/*
 * A user control whose content comes entirely from its XAML, which the constructor loads.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts
{
	public partial class PitchRollComparisonPlotView : UserControl
	{
		public PitchRollComparisonPlotView()
		{
			InitializeComponent();
		}
	}
}
