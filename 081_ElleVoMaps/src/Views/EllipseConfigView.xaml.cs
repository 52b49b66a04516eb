/*
 * User control with no logic beyond loading its XAML layout on construction.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class EllipseConfigView : UserControl
    {
        public EllipseConfigView()
        {
            InitializeComponent();
        }
    }
}
