/*
 * Code-behind for the polar satellite plot view; its constructor just builds the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class PolarSatellitePlotView : UserControl
    {
        public PolarSatellitePlotView()
        {
            InitializeComponent();
        }
    }
}
