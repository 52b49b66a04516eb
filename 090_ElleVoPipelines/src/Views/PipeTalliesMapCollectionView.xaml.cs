/*
 * WPF user control; InitializeComponent builds the elements declared in its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipeTalliesMapCollectionView : UserControl
    {
        public PipeTalliesMapCollectionView()
        {
            InitializeComponent();
        }
    }
}
