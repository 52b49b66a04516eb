using System.Windows.Controls;

namespace ElleVo.IO.IxseaOctans.Views
{
    public partial class IxseaOctansStd1DecodeStrategyView : UserControl
    {
        public IxseaOctansStd1DecodeStrategyView()
        {
            InitializeComponent();
        }
    }
}
