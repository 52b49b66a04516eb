/*
 * Loads the navigation data markup through InitializeComponent, nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class NavigationDataView : UserControl
    {
        public NavigationDataView()
        {
            InitializeComponent();
        }
    }
}
