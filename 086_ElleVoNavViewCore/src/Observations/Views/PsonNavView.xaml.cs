/*
 * WPF code-behind for PsonNavView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class PsonNavView : UserControl
    {
        public PsonNavView()
        {
            InitializeComponent();
        }
    }
}
