/*
 * WPF user control code-behind; its constructor just builds the XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class AnchorPipeTallySectionView : UserControl
    {
        public AnchorPipeTallySectionView()
        {
            InitializeComponent();
        }
    }
}
