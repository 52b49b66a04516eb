using System.Windows.Controls;

namespace ElleVo.Ais.Views
{
    /// <summary>
    /// Interaction logic for AisDisplayServiceView.xaml
    /// </summary>
    public partial class AisDisplayServiceView : UserControl
    {
        public AisDisplayServiceView()
        {
            InitializeComponent();
        }
    }
}
