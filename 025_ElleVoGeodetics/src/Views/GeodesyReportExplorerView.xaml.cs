/*
 * Code-behind for a WPF user control; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Geodetics.Views
{
    public partial class GeodesyReportExplorerView : UserControl
    {
        public GeodesyReportExplorerView()
        {
            InitializeComponent();
        }
    }
}
