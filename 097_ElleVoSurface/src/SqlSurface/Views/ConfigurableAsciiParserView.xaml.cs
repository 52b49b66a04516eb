/*
 * WPF user control whose constructor only builds the content declared in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Surface.SqlSurface.Views
{
    public partial class ConfigurableAsciiParserView : UserControl
    {
        public ConfigurableAsciiParserView()
        {
            InitializeComponent();
        }
    }
}
