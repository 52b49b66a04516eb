/*
 * WPF user control; the constructor loads its XAML-declared content through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Tiles3D.Views
{
    public partial class ColorMapServiceView : UserControl
    {
        public ColorMapServiceView()
        {
            InitializeComponent();
        }
    }
}
