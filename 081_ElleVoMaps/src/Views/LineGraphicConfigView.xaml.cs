/*
 * WPF user control with no code beyond building its XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class LineGraphicConfigView : UserControl
    {
        public LineGraphicConfigView()
        {
            InitializeComponent();
        }
    }
}
