/*
 * User control whose constructor builds its content from the paired XAML file, adding no logic.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class GeometryGraphicsConfigExView : UserControl
    {
        public GeometryGraphicsConfigExView()
        {
            InitializeComponent();
        }
    }
}
