/*
 * Loads the markup of the SVS provider config view, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class SvsProviderConfigView : UserControl
    {
        public SvsProviderConfigView()
        {
            InitializeComponent();
        }
    }
}
