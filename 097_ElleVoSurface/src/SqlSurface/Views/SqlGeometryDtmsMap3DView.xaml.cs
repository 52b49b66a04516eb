/*
 * WPF user control; its constructor loads the layout from the paired XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Surface.SqlSurface.Views
{
    public partial class SqlGeometryDtmsMap3DView : UserControl
    {
        public SqlGeometryDtmsMap3DView()
        {
            InitializeComponent();
        }
    }
}
