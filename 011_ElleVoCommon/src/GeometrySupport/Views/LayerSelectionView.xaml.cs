using System.Windows.Controls;

namespace ElleVo.Common.GeometrySupport.Views
{
    public partial class LayerSelectionView : UserControl
    {
        public LayerSelectionView()
        {
            InitializeComponent();
        }
    }
}
