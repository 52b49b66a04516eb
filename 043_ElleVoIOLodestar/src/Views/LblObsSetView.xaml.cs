/*
 * Loads the LblObsSet view markup through InitializeComponent, nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class LblObsSetView : UserControl
    {
        public LblObsSetView()
        {
            InitializeComponent();
        }
    }
}
