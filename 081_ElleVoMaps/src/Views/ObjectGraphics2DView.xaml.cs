/*
 * WPF user control that loads its paired XAML markup on construction.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class ObjectGraphics2DView : UserControl
    {
        public ObjectGraphics2DView()
        {
            InitializeComponent();
        }
    }
}
