/*
 * Code-behind of a WPF user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Dams.Views
{
    public partial class ConfigureDamsInputView : UserControl
    {
        public ConfigureDamsInputView()
        {
            InitializeComponent();
        }
    }
}
