/*
 * User control whose constructor only loads its XAML markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.StraightLineConnection.Views
{
    public partial class Graphics3DView : UserControl
    {
        public Graphics3DView()
        {
            InitializeComponent();
        }
    }
}
