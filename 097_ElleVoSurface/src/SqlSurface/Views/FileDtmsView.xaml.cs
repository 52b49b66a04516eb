/*
 * WPF user control; its constructor builds the layout from XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Surface.SqlSurface.Views
{
    public partial class FileDtmsView : UserControl
    {
        public FileDtmsView()
        {
            InitializeComponent();
        }
    }
}
