/*
 * WPF code-behind with no logic of its own; all content comes from XAML.
 */
using System.Windows.Controls;

namespace ElleVo.LaybackConnection.Views
{
    public partial class BargeTrackExportView : UserControl
    {
        public BargeTrackExportView()
        {
            InitializeComponent();
        }
    }
}
