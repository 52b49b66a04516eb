/*
 * WPF code-behind for PKMSLLDView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class PKMSLLDView : UserControl
    {
        public PKMSLLDView()
        {
            InitializeComponent();
        }
    }
}
