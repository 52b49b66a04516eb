/*
 * Code-behind for this control: the constructor only loads its XAML markup via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Sensors.Views
{
    public partial class BoresightAnglesView : UserControl
    {
        public BoresightAnglesView()
        {
            InitializeComponent();
        }
    }
}
