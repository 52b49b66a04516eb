/*
 * Code-behind that only loads its XAML in the constructor.
 */
using System.Windows.Controls;

namespace ElleVo.AdcpProfiler.Views
{
    public partial class LiveServiceView : UserControl
    {
        public LiveServiceView()
        {
            InitializeComponent();
        }
    }
}
