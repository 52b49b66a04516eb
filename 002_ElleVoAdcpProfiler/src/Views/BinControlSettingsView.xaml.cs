/*
 * Code-behind whose constructor only loads the control's XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.AdcpProfiler.Views
{
    public partial class BinControlSettingsView : UserControl
    {
        public BinControlSettingsView()
        {
            InitializeComponent();
        }
    }
}
