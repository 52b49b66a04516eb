/*
 * User control with no logic here beyond building its content from the paired XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class PolylineEntityConfigView : UserControl
    {
        public PolylineEntityConfigView()
        {
            InitializeComponent();
        }
    }
}
