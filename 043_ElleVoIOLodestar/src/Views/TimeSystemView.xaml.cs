/*
 * Loads the time system view markup through InitializeComponent, nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class TimeSystemView : UserControl
    {
        public TimeSystemView()
        {
            InitializeComponent();
        }
    }
}
