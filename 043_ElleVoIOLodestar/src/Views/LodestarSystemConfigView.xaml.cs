/*
 * Loads the markup of the system config view; it holds no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class LodestarSystemConfigView : UserControl
    {
        public LodestarSystemConfigView()
        {
            InitializeComponent();
        }
    }
}
