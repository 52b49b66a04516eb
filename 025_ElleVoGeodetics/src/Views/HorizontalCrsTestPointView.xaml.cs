/*
 * Code-behind for a WPF user control; construction only runs the XAML-generated initialization.
 */
using System.Windows.Controls;

namespace ElleVo.Geodetics.Views
{
    public partial class HorizontalCrsTestPointView : UserControl
    {
        public HorizontalCrsTestPointView()
        {
            InitializeComponent();
        }
    }
}
