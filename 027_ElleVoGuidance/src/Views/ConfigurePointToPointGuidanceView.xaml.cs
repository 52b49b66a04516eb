/*
 * Code-behind for a WPF user control; its constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.Guidance.Views
{
    public partial class ConfigurePointToPointGuidanceView : UserControl
    {
        public ConfigurePointToPointGuidanceView()
        {
            InitializeComponent();
        }
    }
}
