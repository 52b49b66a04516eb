/*
 * A user control; its constructor instantiates the elements declared in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Waypoints.Views
{
    public partial class ImportWaypointsAcceptView : UserControl
    {
        public ImportWaypointsAcceptView()
        {
            InitializeComponent();
        }
    }
}
