/*
 * Loads the INS status plot markup; it holds no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class InsStatusPlotView : UserControl
    {
        public InsStatusPlotView()
        {
            InitializeComponent();
        }
    }
}
