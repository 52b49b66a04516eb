/*
 * WPF user control whose whole behaviour here is loading its XAML content when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class EllipseEntityConfigView : UserControl
    {
        public EllipseEntityConfigView()
        {
            InitializeComponent();
        }
    }
}
