/*
 * User control whose constructor only loads its XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.ConnectionService.Environmental.Views
{
    public partial class RemoteEnvironmentalConfigView : UserControl
    {
        public RemoteEnvironmentalConfigView()
        {
            InitializeComponent();
        }
    }
}
