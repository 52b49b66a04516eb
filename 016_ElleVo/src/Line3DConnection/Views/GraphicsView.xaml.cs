/*
 * Loads this user control's XAML layout through InitializeComponent; no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.Line3DConnection.Views
{
    public partial class GraphicsView : UserControl
    {
        public GraphicsView()
        {
            InitializeComponent();
        }
    }
}
