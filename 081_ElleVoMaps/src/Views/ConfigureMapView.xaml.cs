/*
 * User control code-behind: construction loads the control's XAML-defined visual tree, nothing
 * more.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class ConfigureMapView : UserControl
    {
        public ConfigureMapView()
        {
            InitializeComponent();
        }
    }
}
