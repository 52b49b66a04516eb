using System.Windows.Controls;

namespace ElleVo.IO.Trdi.Views
{
    /// <summary>
    /// Configuration dialog content for the TRDI driver: the sentence type, the settings of the
    /// chosen decode strategy, and the buttons bound to ConfigureViewModel's commands.
    /// </summary>
    public partial class ConfigureView : UserControl
    {
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
