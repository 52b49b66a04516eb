/*
 * WPF code-behind for PashrView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class PashrView : UserControl
    {
        public PashrView()
        {
            InitializeComponent();
        }
    }
}
