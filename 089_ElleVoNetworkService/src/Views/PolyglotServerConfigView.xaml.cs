/*
 * Code-behind of a WPF user control whose content comes entirely from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.Views
{
    public partial class PolyglotServerConfigView : UserControl
    {
        public PolyglotServerConfigView()
        {
            InitializeComponent();
        }
    }
}
