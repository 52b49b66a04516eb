/*
 * Code-behind for a WPF user control; the constructor only runs InitializeComponent on its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Visualizations.Views
{
    public partial class Visual3DObjectConfigView : UserControl
    {
        public Visual3DObjectConfigView()
        {
            InitializeComponent();
        }
    }
}
