/*
 * Loads the LblObs view markup through InitializeComponent and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class LblObsView : UserControl
    {
        public LblObsView()
        {
            InitializeComponent();
        }
    }
}
