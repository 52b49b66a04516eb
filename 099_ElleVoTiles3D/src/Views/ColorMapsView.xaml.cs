/*
 * WPF user control; InitializeComponent, called once in the constructor, loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Tiles3D.Views
{
    public partial class ColorMapsView : UserControl
    {
        public ColorMapsView()
        {
            InitializeComponent();
        }
    }
}
