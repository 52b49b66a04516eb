/*
 * Loads the markup of the elevation data provider control, with no logic of its own.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class ConfigureElevationDataProviderView : UserControl
    {
        public ConfigureElevationDataProviderView()
        {
            InitializeComponent();
        }
    }
}
