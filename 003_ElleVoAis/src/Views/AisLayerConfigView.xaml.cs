using System.Windows.Controls;

namespace ElleVo.Ais.Views
{
    /// <summary>
    /// Interaction logic for AisLayerConfigView.xaml
    /// </summary>
    public partial class AisLayerConfigView : UserControl
    {
        public AisLayerConfigView()
        {
            InitializeComponent();
        }
    }
}
