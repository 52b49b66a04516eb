using System.Windows.Controls;

namespace ElleVo.IO.TrdiPD6.Views
{
    /// <summary>
    /// Configuration dialog content for the PD6 driver: the corrections of the BI and BS
    /// strategies, and the OK button bound to ConfigureViewModel.OkCommand.
    /// </summary>
    public partial class ConfigureView : UserControl
    {
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
