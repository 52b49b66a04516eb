/*
 * WPF code-behind for PsxnView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class PsxnView : UserControl
    {
        public PsxnView()
        {
            InitializeComponent();
        }
    }
}
