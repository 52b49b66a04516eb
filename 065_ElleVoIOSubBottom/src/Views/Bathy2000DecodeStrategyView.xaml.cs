using System.Windows.Controls;

namespace ElleVo.IO.SubBottom.Views
{
    public partial class Bathy2000DecodeStrategyView : UserControl
    {
        public Bathy2000DecodeStrategyView()
        {
            InitializeComponent();
        }
    }
}
