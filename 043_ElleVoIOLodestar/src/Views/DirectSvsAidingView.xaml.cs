/*
 * Loads the markup of the direct SVS aiding view, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class DirectSvsAidingView : UserControl
    {
        public DirectSvsAidingView()
        {
            InitializeComponent();
        }
    }
}
