/*
 * Code-behind whose constructor only loads the control's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.AdcpProfiler.Views
{
    public partial class AdcpMap3DCollectionView : UserControl
    {
        public AdcpMap3DCollectionView()
        {
            InitializeComponent();
        }
    }
}
