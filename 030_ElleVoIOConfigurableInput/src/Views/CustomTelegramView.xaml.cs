/*
 * Code-behind of a WPF user control; construction only runs InitializeComponent to load the XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.ConfigurableInput.Views
{
    public partial class CustomTelegramView : UserControl
    {
        public CustomTelegramView()
        {
            InitializeComponent();
        }
    }
}
