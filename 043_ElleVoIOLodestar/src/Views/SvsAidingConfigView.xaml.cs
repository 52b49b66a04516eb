/*
 * Loads the markup of the SVS aiding config view, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class SvsAidingConfigView : UserControl
    {
        public SvsAidingConfigView()
        {
            InitializeComponent();
        }
    }
}
