/*
 * Code-behind that only loads the control's XAML layout when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.IO._peldeNo.Views
{
    public partial class WaterFallToolView : UserControl
    {
        public WaterFallToolView()
        {
            InitializeComponent();
        }
    }
}
