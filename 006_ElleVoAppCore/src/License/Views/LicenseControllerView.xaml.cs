/*
 * Constructor-only code-behind; all content comes from the paired XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.AppCore.License.Views
{
    public partial class LicenseControllerView : UserControl
    {
        public LicenseControllerView()
        {
            InitializeComponent();
        }
    }
}
