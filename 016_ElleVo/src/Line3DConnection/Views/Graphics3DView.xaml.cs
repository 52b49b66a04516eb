/*
 * Loads this user control's XAML layout through InitializeComponent; no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.Line3DConnection.Views
{
    public partial class Graphics3DView : UserControl
    {
        public Graphics3DView()
        {
            InitializeComponent();
        }
    }
}
