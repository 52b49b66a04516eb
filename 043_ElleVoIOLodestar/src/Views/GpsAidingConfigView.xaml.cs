/*
 * Loads the markup of the GPS aiding config view, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class GpsAidingConfigView : UserControl
    {
        public GpsAidingConfigView()
        {
            InitializeComponent();
        }
    }
}
