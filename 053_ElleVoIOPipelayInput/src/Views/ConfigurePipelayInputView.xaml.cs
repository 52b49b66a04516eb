/*
 * WPF user control code-behind whose constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.PipelayInput.Views
{
    public partial class ConfigurePipelayInputView : UserControl
    {
        public ConfigurePipelayInputView()
        {
            InitializeComponent();
        }
    }
}
