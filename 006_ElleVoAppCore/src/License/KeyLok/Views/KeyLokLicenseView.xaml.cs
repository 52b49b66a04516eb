/*
 * Code-behind of KeyLokLicenseView, adding nothing beyond loading its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.AppCore.License.KeyLok.Views
{
    public partial class KeyLokLicenseView : UserControl
    {
        public KeyLokLicenseView()
        {
            InitializeComponent();
        }
    }
}
