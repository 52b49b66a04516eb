/*
 * User control whose constructor only loads its XAML markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.ConnectionService.TowedBody.Views
{
    public partial class GraphicsConfigView : UserControl
    {
        public GraphicsConfigView()
        {
            InitializeComponent();
        }
    }
}
