/*
 * WPF user control code-behind: the constructor loads the XAML-declared visual tree only.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class GeometryGraphicsConfigView : UserControl
    {
        public GeometryGraphicsConfigView()
        {
            InitializeComponent();
        }
    }
}
