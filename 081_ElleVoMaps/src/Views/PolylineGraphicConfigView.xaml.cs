/*
 * WPF user control whose constructor loads its XAML content, adding no other behaviour.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class PolylineGraphicConfigView : UserControl
    {
        public PolylineGraphicConfigView()
        {
            InitializeComponent();
        }
    }
}
