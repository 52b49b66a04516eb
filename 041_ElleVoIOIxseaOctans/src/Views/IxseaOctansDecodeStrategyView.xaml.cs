using System.Windows.Controls;

namespace ElleVo.IO.IxseaOctans.Views
{
    public partial class IxseaOctansDecodeStrategyView : UserControl
    {
        public IxseaOctansDecodeStrategyView()
        {
            InitializeComponent();
        }
    }
}
