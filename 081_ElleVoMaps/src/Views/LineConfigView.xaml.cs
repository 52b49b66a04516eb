/*
 * User control that loads its XAML markup through InitializeComponent when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class LineConfigView : UserControl
    {
        public LineConfigView()
        {
            InitializeComponent();
        }
    }
}
