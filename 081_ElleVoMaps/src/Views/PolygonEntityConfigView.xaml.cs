/*
 * WPF user control; construction loads the XAML-defined layout through InitializeComponent and
 * nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class PolygonEntityConfigView : UserControl
    {
        public PolygonEntityConfigView()
        {
            InitializeComponent();
        }
    }
}
