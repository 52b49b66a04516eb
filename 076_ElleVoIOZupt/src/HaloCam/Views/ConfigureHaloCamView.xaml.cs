using System.Windows.Controls;

namespace ElleVo.IO.Zupt.HaloCam.Views
{
    public partial class ConfigureHaloCamView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML layout; named elements exist only afterwards.
        /// </summary>
        public ConfigureHaloCamView()
        {
            InitializeComponent();
        }
    }
}
