/*
 * User control; building it runs InitializeComponent, which creates its XAML-declared visual tree.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class SymbolGraphicConfigView : UserControl
    {
        public SymbolGraphicConfigView()
        {
            InitializeComponent();
        }
    }
}
