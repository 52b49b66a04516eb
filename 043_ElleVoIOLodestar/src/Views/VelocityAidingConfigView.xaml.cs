/*
 * Loads the markup of the velocity aiding config view, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class VelocityAidingConfigView : UserControl
    {
        public VelocityAidingConfigView()
        {
            InitializeComponent();
        }
    }
}
