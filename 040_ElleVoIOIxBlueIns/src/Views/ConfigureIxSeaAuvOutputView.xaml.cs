/*
 * Builds the AUV output settings control from its markup, with no added logic.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class ConfigureIxSeaAuvOutputView : UserControl
    {
        public ConfigureIxSeaAuvOutputView()
        {
            InitializeComponent();
        }
    }
}
