/*
 * Loads the markup of the XPos aiding config view, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class XPosAidingConfigView : UserControl
    {
        public XPosAidingConfigView()
        {
            InitializeComponent();
        }
    }
}
