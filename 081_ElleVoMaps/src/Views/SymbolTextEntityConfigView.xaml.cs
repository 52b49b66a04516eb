/*
 * WPF user control code-behind with only XAML loading in its constructor, no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class SymbolTextEntityConfigView : UserControl
    {
        public SymbolTextEntityConfigView()
        {
            InitializeComponent();
        }
    }
}
