/*
 * User control whose construction just creates the elements its XAML declares.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class LocalMapView : UserControl
    {
        public LocalMapView()
        {
            InitializeComponent();
        }
    }
}
