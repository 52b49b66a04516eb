using System.Windows.Controls;

namespace ElleVo.Ais.Views
{
    /// <summary>
    /// Interaction logic for AisDataServiceView.xaml
    /// </summary>
    public partial class AisDataServiceView : UserControl
    {
        public AisDataServiceView()
        {
            InitializeComponent();
        }
    }
}
