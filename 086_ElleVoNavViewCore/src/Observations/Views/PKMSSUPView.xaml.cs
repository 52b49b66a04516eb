/*
 * WPF code-behind for PKMSSUPView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class PKMSSUPView : UserControl
    {
        public PKMSSUPView()
        {
            InitializeComponent();
        }
    }
}
