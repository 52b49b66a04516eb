/*
 * Loads the IMU view markup through InitializeComponent and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class ImuView : UserControl
    {
        public ImuView()
        {
            InitializeComponent();
        }
    }
}
