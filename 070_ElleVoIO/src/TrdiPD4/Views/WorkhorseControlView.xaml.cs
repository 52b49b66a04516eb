using System.Windows.Controls;

namespace ElleVo.IO.TrdiPD4.Views
{
    public partial class WorkhorseControlView : UserControl
    {
        public WorkhorseControlView()
        {
            InitializeComponent();
        }
    }
}
