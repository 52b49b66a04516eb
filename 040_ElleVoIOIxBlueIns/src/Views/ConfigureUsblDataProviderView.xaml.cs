/*
 * Initialises the USBL data provider control from markup and holds no logic of its own.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class ConfigureUsblDataProviderView : UserControl
    {
        public ConfigureUsblDataProviderView()
        {
            InitializeComponent();
        }
    }
}
