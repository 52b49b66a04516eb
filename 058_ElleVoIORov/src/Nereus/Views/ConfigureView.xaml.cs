/*
 * Code-behind of the Nereus ConfigureView; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Rov.Nereus.Views
{
    public partial class ConfigureView : UserControl
    {
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
