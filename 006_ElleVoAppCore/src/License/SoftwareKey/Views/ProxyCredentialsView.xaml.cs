/*
 * ProxyCredentialsView has no code of its own beyond loading its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.AppCore.License.SoftwareKey.Views
{
    public partial class ProxyCredentialsView : UserControl
    {
        public ProxyCredentialsView()
        {
            InitializeComponent();
        }
    }
}
