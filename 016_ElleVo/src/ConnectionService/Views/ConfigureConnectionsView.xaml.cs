/*
 * User control whose constructor only loads its XAML markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.ConnectionService.Views
{
    public partial class ConfigureConnectionsView : UserControl
    {
        public ConfigureConnectionsView()
        {
            InitializeComponent();
        }
    }
}
