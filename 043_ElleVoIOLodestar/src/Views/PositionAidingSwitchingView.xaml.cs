/*
 * Loads the position aiding switching view markup; no other logic here.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class PositionAidingSwitchingView : UserControl
    {
        public PositionAidingSwitchingView()
        {
            InitializeComponent();
        }
    }
}
