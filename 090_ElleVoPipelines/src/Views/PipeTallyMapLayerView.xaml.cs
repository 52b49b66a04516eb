/*
 * Constructing this user control only runs InitializeComponent, loading its XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipeTallyMapLayerView : UserControl
    {
        public PipeTallyMapLayerView()
        {
            InitializeComponent();
        }
    }
}
