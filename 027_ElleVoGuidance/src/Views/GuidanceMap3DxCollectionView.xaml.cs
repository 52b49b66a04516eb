/*
 * Code-behind that only loads this control's XAML layout when it is constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Guidance.Views
{
    public partial class GuidanceMap3DxCollectionView : UserControl
    {
        public GuidanceMap3DxCollectionView()
        {
            InitializeComponent();
        }
    }
}
