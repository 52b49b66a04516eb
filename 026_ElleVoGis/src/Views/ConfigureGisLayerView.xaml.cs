/*
 * Code-behind that only loads the control's XAML layout when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Gis.Views
{
    public partial class ConfigureGisLayerView : UserControl
    {
        public ConfigureGisLayerView()
        {
            InitializeComponent();
        }
    }
}
