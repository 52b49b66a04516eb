using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class TimeView : UserControl
    {
        public TimeView()
        {
            InitializeComponent();
        }
    }
}
