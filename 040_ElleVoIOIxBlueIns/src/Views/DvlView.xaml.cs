using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class DvlView : UserControl
    {
        public DvlView()
        {
            InitializeComponent();
        }
    }
}
