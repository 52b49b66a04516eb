using System.Windows.Controls;

namespace ElleVo.IO.R2Sonic.Views
{
    public partial class ConfigureView : UserControl
    {
        /// <summary>
        /// Loads the controls declared in the paired XAML file.
        /// </summary>
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
