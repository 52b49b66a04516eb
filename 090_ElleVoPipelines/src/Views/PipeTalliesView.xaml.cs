/*
 * User control whose code-behind does nothing beyond loading its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipeTalliesView : UserControl
    {
        public PipeTalliesView()
        {
            InitializeComponent();
        }
    }
}
