/*
 * WPF user control whose constructor creates the elements declared in its XAML, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class SymbolEntityConfigView : UserControl
    {
        public SymbolEntityConfigView()
        {
            InitializeComponent();
        }
    }
}
