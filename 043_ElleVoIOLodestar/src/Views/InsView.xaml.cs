/*
 * Loads the INS view markup through InitializeComponent and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class InsView : UserControl
    {
        public InsView()
        {
            InitializeComponent();
        }
    }
}
