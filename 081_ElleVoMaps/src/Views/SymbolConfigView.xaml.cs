/*
 * User control code-behind that only loads its XAML layout when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class SymbolConfigView : UserControl
    {
        public SymbolConfigView()
        {
            InitializeComponent();
        }
    }
}
