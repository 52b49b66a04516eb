using System.Windows.Controls;

namespace ElleVo.Ais.Views
{
    /// <summary>
    /// Interaction logic for AisTargetsView.xaml
    /// </summary>
    public partial class AisTargetsView : UserControl
    {
        public AisTargetsView()
        {
            InitializeComponent();
        }
    }
}
