/*
 * Code-behind with no logic of its own; the constructor only loads the control's XAML.
 */
using System.Windows.Controls;

namespace ElleVo.AppCore.License.SoftwareKey.Views
{
    public partial class CloudControlledNetworkFloatingLicenseView : UserControl
    {
        public CloudControlledNetworkFloatingLicenseView()
        {
            InitializeComponent();
        }
    }
}
