/*
 * WPF user control code-behind; construction only loads the markup-defined layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipelinesMap3DxCollectionView : UserControl
    {
        public PipelinesMap3DxCollectionView()
        {
            InitializeComponent();
        }
    }
}
