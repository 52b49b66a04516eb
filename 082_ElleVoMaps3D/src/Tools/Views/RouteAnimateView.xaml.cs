/*
 * Code-behind that only loads this user control's XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.Maps3D.Tools.Views
{
    public partial class RouteAnimateView : UserControl
    {
        public RouteAnimateView()
        {
            InitializeComponent();
        }
    }
}
