/*
 * Bare code-behind: the constructor just builds the control from XAML.
 */
using System.Windows.Controls;

namespace ElleVo.AppCore.License.Views
{
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
