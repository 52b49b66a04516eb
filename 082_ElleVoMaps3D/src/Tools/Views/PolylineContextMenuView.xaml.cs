using System.Windows.Controls;

namespace ElleVo.Maps3D.Tools.Views
{
    public partial class PolylineContextMenuView : UserControl
    {
        /// <summary>
        /// InitializeComponent in this WPF user control's constructor creates the elements its XAML
        /// declares; no other logic.
        /// </summary>
        public PolylineContextMenuView()
        {
            InitializeComponent();
        }
    }
}
