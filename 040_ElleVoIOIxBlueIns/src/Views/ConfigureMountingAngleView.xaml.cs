/*
 * Loads the mounting angle editing control from its XAML; no other code runs here.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class ConfigureMountingAngleView : UserControl
    {
        public ConfigureMountingAngleView()
        {
            InitializeComponent();
        }
    }
}
