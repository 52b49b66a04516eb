/*
 * WPF code-behind for TwoWayRangeView; the constructor only loads its XAML-defined content and
 * nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class TwoWayRangeView : UserControl
    {
        public TwoWayRangeView()
        {
            InitializeComponent();
        }
    }
}
