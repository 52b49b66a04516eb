/*
 * WPF user control; the constructor calls InitializeComponent to load the XAML-declared content.
 */
using System.Windows.Controls;

namespace ElleVo.Tiles3D.Views
{
    public partial class TerrainFromDtmConfigView : UserControl
    {
        public TerrainFromDtmConfigView()
        {
            InitializeComponent();
        }
    }
}
