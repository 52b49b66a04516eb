using System.Windows.Controls;

namespace ElleVo.IO.Rov.CMR2.Views
{
    public partial class ConfigureView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the paired XAML; this view adds nothing else.
        /// </summary>
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
