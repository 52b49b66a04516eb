/*
 * Code-behind of a WPF user control; the constructor only loads its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.IO.ConfigurableInput.Views
{
    public partial class ConfigurableDataSourceView : UserControl
    {
        public ConfigurableDataSourceView()
        {
            InitializeComponent();
        }
    }
}
