/*
 * User control code-behind whose constructor only creates the visual tree its XAML describes.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class PolygonEntityConfigExView : UserControl
    {
        public PolygonEntityConfigExView()
        {
            InitializeComponent();
        }
    }
}
