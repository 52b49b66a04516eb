/*
 * Initialises the GPS data provider control from its XAML, with no other code.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class ConfigureGpsDataProviderView : UserControl
    {
        public ConfigureGpsDataProviderView()
        {
            InitializeComponent();
        }
    }
}
