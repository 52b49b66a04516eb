/*
 * Code-behind of the SeaPlow ConfigureView; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Rov.SeaPlow.Views
{
    public partial class ConfigureView : UserControl
    {
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
