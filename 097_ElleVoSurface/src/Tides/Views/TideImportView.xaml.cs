/*
 * WPF user control; the constructor loads its layout from XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Surface.Tides.Views
{
    public partial class TideImportView : UserControl
    {
        public TideImportView()
        {
            InitializeComponent();
        }
    }
}
