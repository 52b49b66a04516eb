/*
 * Loads the markup of the Geographic2D provider config view; no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class Geographic2DProviderConfigView : UserControl
    {
        public Geographic2DProviderConfigView()
        {
            InitializeComponent();
        }
    }
}
