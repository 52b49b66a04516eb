/*
 * Code-behind of a WPF user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.Views
{
    public partial class NetworkServiceMonitorView : UserControl
    {
        public NetworkServiceMonitorView()
        {
            InitializeComponent();
        }
    }
}
