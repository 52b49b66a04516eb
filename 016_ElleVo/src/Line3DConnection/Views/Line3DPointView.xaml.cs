/*
 * Loads this user control's XAML layout through InitializeComponent; no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.Line3DConnection.Views
{
    public partial class Line3DPointView : UserControl
    {
        public Line3DPointView()
        {
            InitializeComponent();
        }
    }
}
