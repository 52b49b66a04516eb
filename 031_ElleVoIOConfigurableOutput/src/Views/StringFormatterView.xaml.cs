/*
 * Code-behind of a WPF user control; layout and bindings live in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.ConfigurableOutput.Views
{
    public partial class StringFormatterView : UserControl
    {
        public StringFormatterView()
        {
            InitializeComponent();
        }
    }
}
