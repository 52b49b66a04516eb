/*
 * Code-behind only: constructing the control loads and connects its XAML elements.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipeTalliesMapLayerView : UserControl
    {
        public PipeTalliesMapLayerView()
        {
            InitializeComponent();
        }
    }
}
