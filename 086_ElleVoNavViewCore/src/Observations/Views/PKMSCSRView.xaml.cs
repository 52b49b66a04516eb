/*
 * WPF code-behind for PKMSCSRView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class PKMSCSRView : UserControl
    {
        public PKMSCSRView()
        {
            InitializeComponent();
        }
    }
}
