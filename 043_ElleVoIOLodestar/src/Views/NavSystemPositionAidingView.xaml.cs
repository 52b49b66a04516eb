/*
 * Loads the markup of the nav system position aiding view, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class NavSystemPositionAidingView : UserControl
    {
        public NavSystemPositionAidingView()
        {
            InitializeComponent();
        }
    }
}
