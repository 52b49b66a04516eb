/*
 * Code-behind for a WPF user control whose constructor just calls the XAML loader.
 */
using System.Windows.Controls;

namespace ElleVo.Geodetics.Views
{
    public partial class HorizontalCrsTestPointsView : UserControl
    {
        public HorizontalCrsTestPointsView()
        {
            InitializeComponent();
        }
    }
}
