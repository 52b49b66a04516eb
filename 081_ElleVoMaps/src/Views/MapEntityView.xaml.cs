/*
 * WPF user control code-behind; the constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class MapEntityView : UserControl
    {
        public MapEntityView()
        {
            InitializeComponent();
        }
    }
}
