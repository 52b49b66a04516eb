/*
 * Code-behind of a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.IO.ValeportSV.Model803.Views
{
    public partial class Model803ConfigView : UserControl
    {
        public Model803ConfigView()
        {
            InitializeComponent();
        }
    }
}
