/*
 * WPF user control whose sole code step loads its compiled XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.AppCore.License.SoftwareKey.Views
{
    public partial class OfflineRequestView : UserControl
    {
        public OfflineRequestView()
        {
            InitializeComponent();
        }
    }
}
