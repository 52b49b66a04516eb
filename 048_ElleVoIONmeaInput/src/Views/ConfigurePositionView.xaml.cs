/*
 * WPF user control code-behind whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NmeaInput.Views
{
    public partial class ConfigurePositionView : UserControl
    {
        public ConfigurePositionView()
        {
            InitializeComponent();
        }
    }
}
