using System.Windows.Controls;

namespace ElleVo.IO.ConfigurableOutput.Views
{
    /// <summary>
    /// The configure dialog's content; its DataContext is a ConfigureOutputViewModel.
    /// </summary>
    public partial class ConfigureOutputView : UserControl
    {
        public ConfigureOutputView()
        {
            InitializeComponent();
        }
    }
}
