/*
 * Code-behind of a WPF user control; its constructor only calls InitializeComponent to load the
 * XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.ConfigurableInput.Views
{
    public partial class DecodeInputView : UserControl
    {
        public DecodeInputView()
        {
            InitializeComponent();
        }
    }
}
