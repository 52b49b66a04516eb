/*
 * Loads the markup of the aiding config view; it holds no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class LodestarAidingConfigView : UserControl
    {
        public LodestarAidingConfigView()
        {
            InitializeComponent();
        }
    }
}
