/*
 * WPF code-behind for PKMSWPTView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class PKMSWPTView : UserControl
    {
        public PKMSWPTView()
        {
            InitializeComponent();
        }
    }
}
