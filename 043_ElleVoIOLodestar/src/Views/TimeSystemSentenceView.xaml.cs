/*
 * Loads the time system sentence view markup; it holds no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class TimeSystemSentenceView : UserControl
    {
        public TimeSystemSentenceView()
        {
            InitializeComponent();
        }
    }
}
