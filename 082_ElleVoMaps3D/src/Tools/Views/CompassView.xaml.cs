/*
 * WPF user control; its constructor only loads the paired XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Maps3D.Tools.Views
{
    public partial class CompassView : UserControl
    {
        public CompassView()
        {
            InitializeComponent();
        }
    }
}
