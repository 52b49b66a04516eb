using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class UsblView : UserControl
    {
        public UsblView()
        {
            InitializeComponent();
        }
    }
}
