/*
 * Code-behind of DevicesExplorerItemView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Devices.Views
{
    public partial class DevicesExplorerItemView : UserControl
    {
        public DevicesExplorerItemView()
        {
            InitializeComponent();
        }
    }
}
