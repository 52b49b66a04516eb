/*
 * Code-behind for a WPF control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.UsblCal.Views
{
    public partial class UsblCalibrationsMapLayerView : UserControl
    {
        public UsblCalibrationsMapLayerView()
        {
            InitializeComponent();
        }
    }
}
