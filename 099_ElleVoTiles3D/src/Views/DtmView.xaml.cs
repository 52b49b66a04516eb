/*
 * WPF user control that builds its XAML-defined content when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Tiles3D.Views
{
    public partial class DtmView : UserControl
    {
        public DtmView()
        {
            InitializeComponent();
        }
    }
}
