using System.Windows.Controls;

namespace ElleVo.IO.IxseaOctans.Views
{
    public partial class OctansDataSentenceView : UserControl
    {
        public OctansDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
