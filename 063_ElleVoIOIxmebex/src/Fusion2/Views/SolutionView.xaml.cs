using System.Windows.Controls;

namespace ElleVo.IO.Ixmebex.Fusion2.Views
{
    public partial class SolutionView : UserControl
    {
        public SolutionView()
        {
            InitializeComponent();
        }
    }
}
