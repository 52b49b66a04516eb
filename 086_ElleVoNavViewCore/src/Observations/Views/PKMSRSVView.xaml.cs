/*
 * WPF code-behind for PKMSRSVView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class PKMSRSVView : UserControl
    {
        public PKMSRSVView()
        {
            InitializeComponent();
        }
    }
}
