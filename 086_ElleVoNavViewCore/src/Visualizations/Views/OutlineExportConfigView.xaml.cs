/*
 * Code-behind for a WPF user control; its constructor just loads the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Visualizations.Views
{
    public partial class OutlineExportConfigView : UserControl
    {
        public OutlineExportConfigView()
        {
            InitializeComponent();
        }
    }
}
