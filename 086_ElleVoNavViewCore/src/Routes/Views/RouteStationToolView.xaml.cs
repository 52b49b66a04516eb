/*
 * Code-behind for this control: the constructor only loads its XAML markup via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Routes.Views
{
    public partial class RouteStationToolView : UserControl
    {
        public RouteStationToolView()
        {
            InitializeComponent();
        }
    }
}
