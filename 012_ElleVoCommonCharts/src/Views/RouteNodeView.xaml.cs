/*
 * Code-behind for RouteNodeView; it only calls InitializeComponent on construction.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class RouteNodeView : UserControl
    {
        public RouteNodeView()
        {
            InitializeComponent();
        }
    }
}
