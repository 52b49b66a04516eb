/*
 * Code-behind that only loads its XAML in the constructor.
 */
using System.Windows.Controls;

namespace ElleVo.AdcpProfiler.Views
{
    public partial class AdcpMap3DView : UserControl
    {
        public AdcpMap3DView()
        {
            InitializeComponent();
        }
    }
}
