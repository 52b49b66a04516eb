/*
 * Code-behind for a WPF user control; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Acoustics.Views
{
    public partial class ConfigurationStatus6GView : UserControl
    {
        public ConfigurationStatus6GView()
        {
            InitializeComponent();
        }
    }
}
