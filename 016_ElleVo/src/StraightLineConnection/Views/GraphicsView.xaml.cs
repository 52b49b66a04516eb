/*
 * Loads this user control's XAML layout through InitializeComponent; no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.StraightLineConnection.Views
{
    public partial class GraphicsView : UserControl
    {
        public GraphicsView()
        {
            InitializeComponent();
        }
    }
}
