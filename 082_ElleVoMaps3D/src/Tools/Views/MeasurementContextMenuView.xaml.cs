/*
 * User control whose constructor runs InitializeComponent to build the visual tree from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Maps3D.Tools.Views
{
    public partial class MeasurementContextMenuView : UserControl
    {
        public MeasurementContextMenuView()
        {
            InitializeComponent();
        }
    }
}
