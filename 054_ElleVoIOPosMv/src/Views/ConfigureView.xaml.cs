using System.Windows.Controls;

namespace ElleVo.IO.PosMv.Views
{
    public partial class ConfigureView : UserControl
    {
        /// <summary>
        /// Loads the XAML markup; all behaviour lives in the bound view model.
        /// </summary>
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
