/*
 * Code-behind for the NASNet status view; it loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Nasnet.Views
{
    public partial class NasnetStatusView : UserControl
    {
        public NasnetStatusView()
        {
            InitializeComponent();
        }
    }
}
