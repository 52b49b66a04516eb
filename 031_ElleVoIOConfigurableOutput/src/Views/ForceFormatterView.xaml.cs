/*
 * Code-behind of a WPF user control whose constructor only loads XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.ConfigurableOutput.Views
{
    public partial class ForceFormatterView : UserControl
    {
        public ForceFormatterView()
        {
            InitializeComponent();
        }
    }
}
