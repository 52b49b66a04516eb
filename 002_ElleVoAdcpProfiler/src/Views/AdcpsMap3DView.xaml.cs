/*
 * Code-behind that only loads its XAML in the constructor.
 */
using System.Windows.Controls;

namespace ElleVo.AdcpProfiler.Views
{
    public partial class AdcpsMap3DView : UserControl
    {
        public AdcpsMap3DView()
        {
            InitializeComponent();
        }
    }
}
