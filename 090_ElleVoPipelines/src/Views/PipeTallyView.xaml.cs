/*
 * User control code-behind whose constructor just loads the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipeTallyView : UserControl
    {
        public PipeTallyView()
        {
            InitializeComponent();
        }
    }
}
