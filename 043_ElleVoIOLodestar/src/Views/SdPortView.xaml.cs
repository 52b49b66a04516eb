/*
 * Loads the SD port view markup through InitializeComponent, nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class SdPortView : UserControl
    {
        public SdPortView()
        {
            InitializeComponent();
        }
    }
}
