/*
 * User control whose constructor only loads its XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.ConnectionService.TowedBody.Views
{
    public partial class LocalTowedBodyConfigView : UserControl
    {
        public LocalTowedBodyConfigView()
        {
            InitializeComponent();
        }
    }
}
