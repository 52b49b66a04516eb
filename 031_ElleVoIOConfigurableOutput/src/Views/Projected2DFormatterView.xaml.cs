/*
 * Code-behind of a WPF user control; the constructor only builds XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.IO.ConfigurableOutput.Views
{
    public partial class Projected2DFormatterView : UserControl
    {
        public Projected2DFormatterView()
        {
            InitializeComponent();
        }
    }
}
