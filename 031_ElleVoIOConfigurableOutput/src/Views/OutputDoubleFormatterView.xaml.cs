/*
 * Code-behind of a WPF user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.IO.ConfigurableOutput.Views
{
    public partial class OutputDoubleFormatterView : UserControl
    {
        public OutputDoubleFormatterView()
        {
            InitializeComponent();
        }
    }
}
