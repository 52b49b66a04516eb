/*
 * Code-behind of a WPF user control; the constructor only builds the XAML-declared element tree.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.Views
{
    public partial class NetworkServiceClientProviderView : UserControl
    {
        public NetworkServiceClientProviderView()
        {
            InitializeComponent();
        }
    }
}
