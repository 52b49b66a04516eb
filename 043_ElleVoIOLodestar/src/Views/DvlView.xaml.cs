/*
 * Loads the DVL view markup through InitializeComponent and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class DvlView : UserControl
    {
        public DvlView()
        {
            InitializeComponent();
        }
    }
}
