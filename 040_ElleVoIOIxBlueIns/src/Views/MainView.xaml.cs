using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
