/*
 * Code-behind that only loads its XAML in the constructor.
 */
using System.Windows.Controls;

namespace ElleVo.AdcpProfiler.Views
{
    public partial class ArchivedView : UserControl
    {
        public ArchivedView()
        {
            InitializeComponent();
        }
    }
}
