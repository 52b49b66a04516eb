/*
 * WPF user control; the constructor loads its layout from XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Surface.SqlSurface.Views
{
    public partial class FileDtmView : UserControl
    {
        public FileDtmView()
        {
            InitializeComponent();
        }
    }
}
