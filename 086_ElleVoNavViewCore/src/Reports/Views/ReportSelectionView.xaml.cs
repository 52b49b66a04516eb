/*
 * WPF code-behind for ReportSelectionView; the constructor only loads its XAML-defined content and
 * nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Reports.Views
{
    public partial class ReportSelectionView : UserControl
    {
        public ReportSelectionView()
        {
            InitializeComponent();
        }
    }
}
