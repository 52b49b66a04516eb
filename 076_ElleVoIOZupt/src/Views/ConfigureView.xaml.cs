using System.Windows.Controls;

namespace ElleVo.IO.Zupt.Views
{
    public partial class ConfigureView : UserControl
    {
        /// <summary>
        /// Loads the XAML-defined layout; nothing named is usable before this call.
        /// </summary>
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
