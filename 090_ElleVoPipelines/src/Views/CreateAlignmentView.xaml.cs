/*
 * User control whose constructor only calls InitializeComponent to load its markup.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class CreateAlignmentView : UserControl
    {
        public CreateAlignmentView()
        {
            InitializeComponent();
        }
    }
}
