/*
 * User control whose constructor only loads its XAML markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.ConnectionService.DitGo.Views
{
    public partial class LocalDitGoConfigView : UserControl
    {
        public LocalDitGoConfigView()
        {
            InitializeComponent();
        }
    }
}
