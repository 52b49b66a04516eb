using System.Windows.Controls;

namespace ElleVo.IO.Rov.Arado.Views
{
    public partial class ConfigureView : UserControl
    {
        /// <summary>
        /// Loads the paired markup; behaviour comes from the bound view model.
        /// </summary>
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
