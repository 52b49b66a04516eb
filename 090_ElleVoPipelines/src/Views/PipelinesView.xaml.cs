/*
 * Code-behind whose constructor only builds this user control from its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipelinesView : UserControl
    {
        public PipelinesView()
        {
            InitializeComponent();
        }
    }
}
