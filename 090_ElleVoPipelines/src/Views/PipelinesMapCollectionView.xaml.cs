/*
 * WPF user control code-behind whose constructor only loads the layout declared in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipelinesMapCollectionView : UserControl
    {
        public PipelinesMapCollectionView()
        {
            InitializeComponent();
        }
    }
}
