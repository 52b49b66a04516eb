/*
 * Loads the XPos view markup through InitializeComponent and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class XPosView : UserControl
    {
        public XPosView()
        {
            InitializeComponent();
        }
    }
}
