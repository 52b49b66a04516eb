using System.Windows.Controls;

namespace ElleVo.IO.Ixmebex.Fusion2.Views
{
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
