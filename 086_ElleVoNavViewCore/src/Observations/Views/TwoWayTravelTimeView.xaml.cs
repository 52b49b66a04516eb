/*
 * WPF code-behind for TwoWayTravelTimeView; the constructor only loads its XAML-defined content
 * and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class TwoWayTravelTimeView : UserControl
    {
        public TwoWayTravelTimeView()
        {
            InitializeComponent();
        }
    }
}
