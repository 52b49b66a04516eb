/*
 * Code-behind that only loads the control's XAML layout when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Gis.Views
{
    public partial class ThemeView : UserControl
    {
        public ThemeView()
        {
            InitializeComponent();
        }
    }
}
