/*
 * Code-behind for the SSB additional data configuration view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class ConfigureSsbAdditionalDataView : UserControl
    {
        public ConfigureSsbAdditionalDataView()
        {
            InitializeComponent();
        }
    }
}
