/*
 * Loads the markup of the SUsbl aiding config view, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class SUsblAidingConfigView : UserControl
    {
        public SUsblAidingConfigView()
        {
            InitializeComponent();
        }
    }
}
